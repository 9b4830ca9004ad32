/// <summary>
/// Integer rectangle whose edges are in left, top, right, bottom field order.
/// </summary>
internal struct IntRect2
{
    public int Left;
    public int Top;
    public int Right;
    public int Bottom;
}
