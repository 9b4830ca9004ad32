/// <summary>
/// An edge of a triangle mesh: the indices of its two vertices, in the order it was made with.
/// </summary>
internal sealed class Edge2
{
    public readonly int cjgj;

    public readonly int cjgk;

    public Edge2(int start, int end)
    {
        cjgj = start;
        cjgk = end;
    }

    public int StartIndex => cjgj;

    public int EndIndex => cjgk;

    public int Start => cjgj;

    public int End => cjgk;

    public int First => cjgj;

    public int Second => cjgk;
}
