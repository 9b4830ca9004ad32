namespace DorveTo.Core.Common.Domain.MeasurementSystem
{
    using DorveTo.Core.Common.Toolkit.Enum;

    /// <summary>
    /// Factors convert to cubic meters.
    /// </summary>
    enum VolumeUnit
    {
        [Default]
        [ToDefaultUnitConversionFactor(1.0)]
        [UnitAbbr("m³")]
        CubicMeter,

        /// <summary>
        /// 0.3048 cubed.
        /// </summary>
        [ToDefaultUnitConversionFactor(0.028316846592)]
        [UnitAbbr("ft³")]
        CubicFoot,

        /// <summary>
        /// 0.9144 cubed.
        /// </summary>
        [ToDefaultUnitConversionFactor(0.764554857984)]
        [UnitAbbr("yd³")]
        CubicYard,

        /// <summary>
        /// The US survey foot is 1200/3937 m.
        /// </summary>
        [ToDefaultUnitConversionFactor(0.028317016493759155)]
        [UnitAbbr("ft³")]
        CubicUSSurveyFoot,

        /// <summary>
        /// Three US survey feet, cubed.
        /// </summary>
        [ToDefaultUnitConversionFactor(0.7645594453314973)]
        [UnitAbbr("yd³")]
        CubicUSSurveyYard,
    }
}
