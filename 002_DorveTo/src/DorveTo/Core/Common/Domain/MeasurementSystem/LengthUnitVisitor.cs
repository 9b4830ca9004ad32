using System;
using DorveTo.Core.Common.Toolkit.Enum;

namespace DorveTo.Core.Common.Domain.MeasurementSystem {
    /// <summary>
    /// Routes each LengthUnit to its own handler, as VolumeUnitVisitor does for volumes.
    /// </summary>
    internal abstract class LengthUnitVisitor : EnumVisitorBase<LengthUnit> {

        public void Visit(LengthUnit unit) {
            switch (unit) {
                case LengthUnit.Centimeter:
                    VisitCentimeter();
                    break;
                case LengthUnit.Meter:
                    VisitMeter();
                    break;
                case LengthUnit.Kilometer:
                    VisitKilometer();
                    break;
                case LengthUnit.Foot:
                    VisitFoot();
                    break;
                case LengthUnit.Yard:
                    VisitYard();
                    break;
                case LengthUnit.Mile:
                    VisitMile();
                    break;
                case LengthUnit.USSurveyFoot:
                    VisitUSSurveyFoot();
                    break;
                case LengthUnit.USSurveyYard:
                    VisitUSSurveyYard();
                    break;
                case LengthUnit.USSurveyMile:
                    VisitUSSurveyMile();
                    break;
                case LengthUnit.Degree:
                    VisitDegree();
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(unit), unit, null);
            }
        }

        protected abstract void VisitCentimeter();
        protected abstract void VisitMeter();
        protected abstract void VisitKilometer();
        protected abstract void VisitFoot();
        protected abstract void VisitYard();
        protected abstract void VisitMile();
        protected abstract void VisitUSSurveyFoot();
        protected abstract void VisitUSSurveyYard();
        protected abstract void VisitUSSurveyMile();
        protected abstract void VisitDegree();
    }
}
