/// <summary>
/// A viewport given as left, top, right and bottom edges plus width and height.
/// </summary>
internal struct NativeViewportInfo
{
    public int Left;
    public int Top;
    public int Right;
    public int Bottom;
    public int Width;
    public int Height;
}
