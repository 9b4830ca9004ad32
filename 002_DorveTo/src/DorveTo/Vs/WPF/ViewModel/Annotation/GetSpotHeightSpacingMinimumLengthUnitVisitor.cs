/*
 * Chooses a default minimum spot height spacing for the length unit being visited and stores it in
 * Result, which the caller reads after the visit. Meters, yards and US survey yards give 3.0, feet
 * and US survey feet give 10.0, and every other unit throws ArgumentException.
 */
using System;

namespace DorveTo.Vs.WPF.ViewModel.Annotation
{
    internal class GetSpotHeightSpacingMinimumLengthUnitVisitor :
        DorveTo.Core.Common.Domain.MeasurementSystem.
        LengthUnitVisitor
    {
        /// <summary>
        /// Holds 0 until a supported unit assigns it; a throwing unit leaves any earlier value
        /// untouched.
        /// </summary>
        private double d;

        public double Result
        {
            get
            {
                return d;
            }
            set
            {
                d = value;
            }
        }

        protected override void VisitCentimeter()
        {
            throw 
                new ArgumentException("Default spot height spacing " +
                    "not set for centimeters");
        }

        protected override void VisitMeter()
        {
            // These values are in the visited unit: 10 feet is 3.048 m and 3 yards is 2.743 m, so
            // all results sit near three meters.
            Result = 3.0;
        }

        protected override void VisitKilometer()
        {
            throw new ArgumentException("Default spot height spacing " +
                    "not set for kilometers");
        }

        protected override void VisitFoot()
        {
            Result = 10.0;
        }

        protected override void VisitYard()
        {
            Result = 3.0;
        }

        protected override void VisitMile()
        {
            throw new ArgumentException("Default spot height spacing not " +
                "set for miles");
        }

        protected override void VisitUSSurveyFoot()
        {
            // US survey units reuse the international foot and yard figures.
            Result = 10.0;
        }

        protected override void VisitUSSurveyYard()
        {
            Result = 3.0;
        }

        protected override void VisitUSSurveyMile()
        {
            throw new ArgumentException("Default spot height spacing not " +
                    "set for US SURVEY miles");
        }

        protected override void VisitDegree()
        {
            throw new ArgumentException("Default spot height spacing not set " +
                "for degrees");
        }
    }
}
