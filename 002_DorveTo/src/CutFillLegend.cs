using DorveTo.Core.Common.Domain.CutFillMap;

/// <summary>
/// The display settings of the selected cut/fill maps, taken from the first of them: colour
/// scheme, opacity, the smallest difference shown and the top of its range (in millimetres), the
/// excluded value (-1 for none) and whether null cells are left out on every map.
/// </summary>
internal sealed class CutFillLegend
{
    public CutFillColors CutFillColors { get; set; }

    public bool ExcludeNull { get; set; }

    public double Opacity { get; set; }

    public double MaxValueForMinDifferenceForDisplay { get; set; }

    public double MinDifferenceForDisplay { get; set; }

    public double ExcludedValue { get; set; }
}
