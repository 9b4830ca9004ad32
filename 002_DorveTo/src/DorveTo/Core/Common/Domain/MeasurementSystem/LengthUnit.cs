namespace DorveTo.Core.Common.Domain.MeasurementSystem
{
    using DorveTo.Core.Common.Toolkit.Enum;

    /// <summary>
    /// Factors convert to meters; for example 3 ft times 0.3048 gives 0.9144 m. The US survey units
    /// are defined by 1 m = 39.37 in exactly.
    /// </summary>
    enum LengthUnit
    {
        [ToDefaultUnitConversionFactor(0.01)]
        [UnitAbbr("cm")]
        Centimeter,

        [Default]
        [ToDefaultUnitConversionFactor(1.0)]
        [UnitAbbr("m")]
        Meter,

        [ToDefaultUnitConversionFactor(1000.0)]
        [UnitAbbr("km")]
        Kilometer,

        [ToDefaultUnitConversionFactor(0.3048)]
        [UnitAbbr("ft")]
        Foot,

        [ToDefaultUnitConversionFactor(0.9144)]
        [UnitAbbr("yd")]
        Yard,

        [ToDefaultUnitConversionFactor(1609.344)]
        [UnitAbbr("mi")]
        Mile,

        [ToDefaultUnitConversionFactor(1200.0 / 3937.0)]
        [UnitAbbr("ft")]
        USSurveyFoot,

        [ToDefaultUnitConversionFactor(3600.0 / 3937.0)]
        [UnitAbbr("yd")]
        USSurveyYard,

        [ToDefaultUnitConversionFactor(6336000.0 / 3937.0)]
        [UnitAbbr("mi")]
        USSurveyMile,

        /// <summary>
        /// Geographic coordinates; the factor is the length of one degree of arc on the WGS 84
        /// equator (2π × 6378137 m / 360).
        /// </summary>
        [ToDefaultUnitConversionFactor(111319.49079327357)]
        [UnitAbbr("°")]
        Degree,
    }
}
