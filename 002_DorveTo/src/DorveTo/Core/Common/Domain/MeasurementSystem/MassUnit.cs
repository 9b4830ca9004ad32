namespace DorveTo.Core.Common.Domain.MeasurementSystem
{
    using DorveTo.Core.Common.Toolkit.Enum;

    /// <summary>
    /// Factors convert to metric tonnes.
    /// </summary>
    enum MassUnit
    {
        [Default]
        [ToDefaultUnitConversionFactor(1.0)]
        [UnitAbbr("t")]
        Tonne,

        /// <summary>
        /// The short ton is 2000 lb of 0.45359237 kg.
        /// </summary>
        [ToDefaultUnitConversionFactor(0.90718474)]
        [UnitAbbr("ton")]
        ShortTon,
    }
}
