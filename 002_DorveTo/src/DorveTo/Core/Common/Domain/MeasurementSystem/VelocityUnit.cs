namespace DorveTo.Core.Common.Domain.MeasurementSystem
{
    using DorveTo.Core.Common.Toolkit.Enum;

    /// <summary>
    /// Factors convert to meters per second.
    /// </summary>
    enum VelocityUnit
    {
        [Default]
        [ToDefaultUnitConversionFactor(1.0)]
        [UnitAbbr("m/s")]
        MeterPerSecond,

        [ToDefaultUnitConversionFactor(0.3048)]
        [UnitAbbr("ft/s")]
        FootPerSecond,

        [ToDefaultUnitConversionFactor(1200.0 / 3937.0)]
        [UnitAbbr("ft/s")]
        USSurveyFootPerSecond,
    }
}
