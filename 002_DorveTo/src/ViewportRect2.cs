/// <summary>
/// Integer rectangle storing both its corner bounds and its width and height.
/// </summary>
internal struct ViewportRect2
{
    public int MinX;
    public int MinY;
    public int MaxX;
    public int MaxY;
    public int Width;
    public int Height;
}
