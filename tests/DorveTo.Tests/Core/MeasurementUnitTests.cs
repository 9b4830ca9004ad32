using System.Globalization;
using System.Threading;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Facade;
using Xunit;

namespace DorveTo.Tests.Core
{
    /// <summary>The unit conversions that display units, volumes and stockpile tonnage rest on.</summary>
    public class MeasurementUnitTests
    {
        [Theory]
        [InlineData(nameof(LengthUnit.Foot), nameof(LengthUnit.Meter), 10d, 3.048)]
        [InlineData(nameof(LengthUnit.Meter), nameof(LengthUnit.Foot), 3.048, 10d)]
        [InlineData(nameof(LengthUnit.USSurveyFoot), nameof(LengthUnit.Meter), 3937d, 1200d)]
        [InlineData(nameof(LengthUnit.Kilometer), nameof(LengthUnit.Mile), 1.609344, 1d)]
        public void LengthsConvertThroughTheMeter(string fromName, string toName, double value, double expected)
        {
            var from = (LengthUnit)System.Enum.Parse(typeof(LengthUnit), fromName);
            var to = (LengthUnit)System.Enum.Parse(typeof(LengthUnit), toName);
            Assert.Equal(expected, MeasurementSystemHelper.Convert(value, from, to), 9);
            Assert.Equal(expected, from.ConvertTo(to, value), 9);
        }

        [Fact]
        public void SurveyFootAndInternationalFootDiffer()
        {
            double survey = MeasurementSystemHelper.Convert(1000d, LengthUnit.USSurveyFoot, LengthUnit.Meter);
            double international = MeasurementSystemHelper.Convert(1000d, LengthUnit.Foot, LengthUnit.Meter);

            Assert.Equal(0.0006096, survey - international, 7);
            Assert.Equal(LengthUnit.Foot.Abbreviation(), LengthUnit.USSurveyFoot.Abbreviation());
        }

        [Fact]
        public void AreasAndVolumesConvertByTheirOwnFactors()
        {
            Assert.Equal(0.09290304, MeasurementSystemHelper.Convert(1d, AreaUnit.SquareFoot, AreaUnit.SquareMeter), 12);
            Assert.Equal(27d, MeasurementSystemHelper.Convert(1d, VolumeUnit.CubicYard, VolumeUnit.CubicFoot), 9);
            Assert.Equal(43560d, MeasurementSystemHelper.Convert(1d, VolumeUnit.AcreFoot, VolumeUnit.CubicUSSurveyFoot), 6);
        }

        [Fact]
        public void VolumeTimesDensityGivesTheMassInTheWantedUnit()
        {
            var tonnesPerCubicMeter = new DensityUnit(MassUnit.Tonne, VolumeUnit.CubicMeter);

            double tonnes = MeasurementSystemHelper.ConvertToMass(VolumeUnit.CubicMeter, tonnesPerCubicMeter, 10d, 1.6, MassUnit.Tonne);
            double shortTons = MeasurementSystemHelper.ConvertToMass(VolumeUnit.CubicYard, tonnesPerCubicMeter, 10d, 1.6, MassUnit.ShortTon);

            Assert.Equal(16d, tonnes, 9);
            Assert.Equal(10d * 0.764554857984 * 1.6 / 0.90718474, shortTons, 9);
        }

        [Fact]
        public void DensityConvertsByMassOverVolume()
        {
            var tonnesPerCubicMeter = new DensityUnit(MassUnit.Tonne, VolumeUnit.CubicMeter);
            var shortTonsPerCubicYard = new DensityUnit(MassUnit.ShortTon, VolumeUnit.CubicYard);

            Assert.Equal(1.6 * 0.764554857984 / 0.90718474, MeasurementSystemHelper.Convert(1.6, tonnesPerCubicMeter, shortTonsPerCubicYard), 9);
            Assert.Equal("t/m³", tonnesPerCubicMeter.Abbreviation());
        }

        [Fact]
        public void OnlyTheTwoImperialSystemsAreImperial()
        {
            Assert.False(MeasurementSystem.Metric.IsImperial());
            Assert.True(MeasurementSystem.ImperialUS.IsImperial());
            Assert.True(MeasurementSystem.ImperialIntl.IsImperial());
        }

        [Fact]
        public void UnitSetPrintsWithItsDecimalsAndAbbreviation()
        {
            CultureInfo saved = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                var unitSet = new UnitSet(MeasurementSystem.ImperialUS, LengthUnit.USSurveyFoot, AreaUnit.SquareUSSurveyFoot,
                    VolumeUnit.CubicUSSurveyYard, VelocityUnit.USSurveyFootPerSecond, MassUnit.ShortTon,
                    new DensityUnit(MassUnit.ShortTon, VolumeUnit.CubicUSSurveyYard), 3);

                Assert.Equal("12.346 ft", unitSet.PrintLength(12.3456));
                Assert.Equal("2.000 yd³", unitSet.PrintVolume(2d));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = saved;
            }
        }
    }
}
