/// <summary>
/// Sorts triangulation points by X, then by Y, so that equal points end up side by side.
/// </summary>
internal static class ArraySorter
{
    /// <summary>
    /// The seed only chose the pivots of a randomised quicksort; the resulting order is the same
    /// whatever it is, so it is not needed here.
    /// </summary>
    public static void Sort(ScaledPoint[] points, int seed)
    {
        System.Array.Sort(points, (a, b) => a.X != b.X ? a.X.CompareTo(b.X) : a.Y.CompareTo(b.Y));
    }
}
