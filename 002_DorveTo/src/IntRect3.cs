/// <summary>
/// Rectangle stored as four int edges: left, top, right and bottom.
/// </summary>
internal struct IntRect3 {
    public int Left;
    public int Top;
    public int Right;
    public int Bottom;
}
