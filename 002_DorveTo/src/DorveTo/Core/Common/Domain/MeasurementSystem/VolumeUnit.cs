namespace DorveTo.Core.Common.Domain.MeasurementSystem
{
    using DorveTo.Core.Common.Toolkit.Enum;

    /// <summary>
    /// Factors convert to cubic meters; each is the cube of its length unit's factor, except the
    /// acre-foot (43,560 ft³) and the US fluid ounce.
    /// </summary>
    enum VolumeUnit
    {
        [Default]
        [ToDefaultUnitConversionFactor(1.0)]
        [UnitAbbr("m³")]
        CubicMeter,

        [ToDefaultUnitConversionFactor(0.028316846592)]
        [UnitAbbr("ft³")]
        CubicFoot,

        [ToDefaultUnitConversionFactor(0.764554857984)]
        [UnitAbbr("yd³")]
        CubicYard,

        [ToDefaultUnitConversionFactor(1200.0 / 3937.0 * (1200.0 / 3937.0) * (1200.0 / 3937.0))]
        [UnitAbbr("ft³")]
        CubicUSSurveyFoot,

        [ToDefaultUnitConversionFactor(3600.0 / 3937.0 * (3600.0 / 3937.0) * (3600.0 / 3937.0))]
        [UnitAbbr("yd³")]
        CubicUSSurveyYard,

        [ToDefaultUnitConversionFactor(43560.0 * (1200.0 / 3937.0) * (1200.0 / 3937.0) * (1200.0 / 3937.0))]
        [UnitAbbr("ac-ft")]
        AcreFoot,

        [ToDefaultUnitConversionFactor(0.0000295735295625)]
        [UnitAbbr("fl oz")]
        FluidOunce,
    }
}
