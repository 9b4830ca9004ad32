/// <summary>
/// An edge of a triangle mesh: the indices of its two vertices, in the order it was made with.
/// </summary>
internal sealed class Edge2
{
    public readonly int startIndex;

    public readonly int endIndex;

    public Edge2(int start, int end)
    {
        startIndex = start;
        endIndex = end;
    }

    public int StartIndex => startIndex;

    public int EndIndex => endIndex;

    public int Start => startIndex;

    public int End => endIndex;

    public int First => startIndex;

    public int Second => endIndex;
}
