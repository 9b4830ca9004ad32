using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Facade;
using Xunit;

namespace DorveTo.Tests.ModelA
{
    /// <summary>
    /// Display units (job 53): a measurement system brings its default unit set, and values held in
    /// one set are shown in another through the unit conversions.
    /// </summary>
    public class DisplayUnitTests
    {
        [Fact]
        public void SwitchingTheDisplaySystemShowsAVolumeInTheNewDefaultUnit()
        {
            CultureInfo saved = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                UnitSet metric = MeasurementSystemFacade.GetDefaultUnitSet(MeasurementSystem.Metric);
                UnitSet imperial = MeasurementSystemFacade.GetDefaultUnitSet(MeasurementSystem.ImperialIntl);

                double shown = metric.VolumeUnit.ConvertTo(imperial.VolumeUnit, 1000d);

                Assert.Equal("1307.95 yd³", imperial.PrintVolume(shown));
                Assert.Equal("1000.00 m³", metric.PrintVolume(1000d));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = saved;
            }
        }

        [Fact]
        public void EachSystemBringsItsOwnUnits()
        {
            UnitSet metric = MeasurementSystemFacade.GetDefaultUnitSet(MeasurementSystem.Metric);
            UnitSet international = MeasurementSystemFacade.GetDefaultUnitSet(MeasurementSystem.ImperialIntl);
            UnitSet survey = MeasurementSystemFacade.GetDefaultUnitSet(MeasurementSystem.ImperialUS);

            Assert.Equal(MeasurementSystem.ImperialUS, survey.MeasurementSystem);
            Assert.Equal(new[] { LengthUnit.Meter, LengthUnit.Foot, LengthUnit.USSurveyFoot },
                new[] { metric.LengthUnit, international.LengthUnit, survey.LengthUnit });
            Assert.Equal(LengthUnit.USSurveyFoot, MeasurementSystemFacade.DefaultLengthUnit(MeasurementSystem.ImperialUS));
            Assert.Equal(AreaUnit.SquareUSSurveyFoot, survey.AreaUnit);
            Assert.Equal(new DensityUnit(MassUnit.ShortTon, VolumeUnit.CubicUSSurveyYard), survey.DensityUnit);
            Assert.Equal(new DensityUnit(MassUnit.Tonne, VolumeUnit.CubicMeter), metric.DensityUnit);
        }

        [Fact]
        public void TheSystemsHaveDistinctDescriptions()
        {
            var descriptions = new HashSet<string>
            {
                MeasurementSystemFacade.GetDescription(MeasurementSystem.Metric),
                MeasurementSystemFacade.GetDescription(MeasurementSystem.ImperialUS),
                MeasurementSystemFacade.GetDescription(MeasurementSystem.ImperialIntl),
            };

            Assert.Equal(3, descriptions.Count);
            Assert.DoesNotContain(string.Empty, descriptions);
        }

        [Fact]
        public void AnUnknownSystemOrUnitIsRefused()
        {
            Assert.Throws<ArgumentOutOfRangeException>(() => MeasurementSystemFacade.GetDefaultUnitSet((MeasurementSystem)42));
            Assert.Throws<KeyNotFoundException>(() => ((VolumeUnit)42).Abbreviation());
            Assert.Throws<KeyNotFoundException>(() => MeasurementSystemHelper.Convert(1d, LengthUnit.Meter, (LengthUnit)42));
        }
    }
}
