using System.Collections.Generic;

/// <summary>
/// Orders the label-point search cells best first: by the bound on the distance that a point of
/// the cell can reach (AngleTriple.GetGamma), largest first. CentroidCalculator keeps the bounds
/// distinct, so no two cells compare equal.
/// </summary>
internal sealed class CandidateOrder : IComparer<AngleTriple>
{
    public int Compare(AngleTriple x, AngleTriple y)
    {
        return y.GetGamma().CompareTo(x.GetGamma());
    }
}
