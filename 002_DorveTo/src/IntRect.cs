/// <summary>
/// A rectangle of whole numbers given by its corner and size (MapTileDownloader's range of tile
/// indices).
/// </summary>
internal struct IntRect
{
    public IntRect(int x, int y, int width, int height)
    {
        X = x;
        Y = y;
        Width = width;
        Height = height;
    }

    public int X { get; }
    public int Y { get; }
    public int Width { get; }
    public int Height { get; }
}
