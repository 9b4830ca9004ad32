using System.Collections.Generic;

/// <summary>
/// The three edges of a mesh triangle, as indices into the mesh's edge list.
/// </summary>
internal sealed class Contour3
{
    private readonly int first;
    private readonly int second;
    private readonly int third;

    public Contour3(int first, int second, int third)
    {
        this.first = first;
        this.second = second;
        this.third = third;
    }

    public int GetFirst() => first;

    public int GetSecond() => second;

    public int GetThird() => third;

    /// <summary>
    /// All three edges, first to third.
    /// </summary>
    public IEnumerable<int> GetEdges()
    {
        yield return first;
        yield return second;
        yield return third;
    }
}
