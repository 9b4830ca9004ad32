namespace DorveTo.Core.Common.Domain.MeasurementSystem
{
    using DorveTo.Core.Common.Toolkit.Enum;

    /// <summary>
    /// Factors convert to metric tons (1000 kg), the unit that stockpile tonnage is reported in.
    /// </summary>
    enum MassUnit
    {
        [Default]
        [ToDefaultUnitConversionFactor(1.0)]
        [UnitAbbr("t")]
        Tonne,

        [ToDefaultUnitConversionFactor(0.90718474)]
        [UnitAbbr("ton")]
        ShortTon,
    }
}
