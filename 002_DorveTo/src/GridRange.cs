/// <summary>
/// An inclusive range of grid cells: the first and second bounds along one axis, the third and
/// fourth along the other.
/// </summary>
internal sealed class GridRange
{
    private readonly int first;
    private readonly int second;
    private readonly int third;
    private readonly int fourth;

    public GridRange(int first, int second, int third, int fourth)
    {
        this.first = first;
        this.second = second;
        this.third = third;
        this.fourth = fourth;
    }

    public int GetFirst() => first;

    public int GetSecond() => second;

    public int GetThird() => third;

    public int GetFourth() => fourth;
}
