/// <summary>
/// A native width and height.
/// </summary>
internal struct Size2
{
    public int Width;
    public int Height;
}
