/*
 * Area units, each tagged with an abbreviation and a factor relative to SquareMeter, which carries
 * 1.0 and the Default mark; SquareKilometer's 1,000,000 matches 1 km² = 1,000,000 m².
 */
namespace DorveTo.Core.Common.Domain.MeasurementSystem
{
    using DorveTo.Core.Common.Toolkit.Enum;

    enum AreaUnit
    {
        [Default]
        [ToDefaultUnitConversionFactor(1.0)]
        [UnitAbbr("m²")]
        SquareMeter,

        [ToDefaultUnitConversionFactor(1_000_000.0)]
        [UnitAbbr("km²")]
        SquareKilometer,

        /// <summary>
        /// Both foot units display "ft²", so the abbreviation alone cannot tell US survey feet from
        /// international feet; only the factor differs.
        /// </summary>
        [ToDefaultUnitConversionFactor(0.09290341161327484)]
        [UnitAbbr("ft²")]
        SquareUSSurveyFoot,

        [ToDefaultUnitConversionFactor(0.09290304)] // https://en.wikipedia.org/wiki/Square_foot
        [UnitAbbr("ft²")]
        SquareFoot,
    }
}
