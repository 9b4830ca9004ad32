using System;
using DorveTo.Core.Common.Facade;

namespace DorveTo.Core.Common.Domain.MeasurementSystem
{
    /// <summary>
    /// The units that each measurement system displays by default, and its display name.
    /// </summary>
    internal static class MeasurementSystemFacade
    {
        public static LengthUnit DefaultLengthUnit(MeasurementSystem measurementSystem)
        {
            return GetDefaultUnitSet(measurementSystem).LengthUnit;
        }

        /// <summary>
        /// Metric shows meters, tonnes and cubic meters; the imperial systems show feet, short tons
        /// and cubic yards, in the international or the US survey foot.
        /// </summary>
        public static UnitSet GetDefaultUnitSet(MeasurementSystem measurementSystem)
        {
            switch (measurementSystem)
            {
                case MeasurementSystem.Metric:
                    return new UnitSet(measurementSystem, LengthUnit.Meter, AreaUnit.SquareMeter, VolumeUnit.CubicMeter,
                        VelocityUnit.MeterPerSecond, MassUnit.Tonne, new DensityUnit(MassUnit.Tonne, VolumeUnit.CubicMeter));
                case MeasurementSystem.ImperialIntl:
                    return new UnitSet(measurementSystem, LengthUnit.Foot, AreaUnit.SquareFoot, VolumeUnit.CubicYard,
                        VelocityUnit.FootPerSecond, MassUnit.ShortTon, new DensityUnit(MassUnit.ShortTon, VolumeUnit.CubicYard));
                case MeasurementSystem.ImperialUS:
                    return new UnitSet(measurementSystem, LengthUnit.USSurveyFoot, AreaUnit.SquareUSSurveyFoot, VolumeUnit.CubicUSSurveyYard,
                        VelocityUnit.USSurveyFootPerSecond, MassUnit.ShortTon, new DensityUnit(MassUnit.ShortTon, VolumeUnit.CubicUSSurveyYard));
                default:
                    throw new ArgumentOutOfRangeException(nameof(measurementSystem), measurementSystem, null);
            }
        }

        public static string GetDescription(MeasurementSystem measurementSystem)
        {
            return measurementSystem.GetL10NDescription();
        }
    }
}
