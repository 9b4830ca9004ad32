/// <summary>
/// Plain value holding a width, a height and one flags byte.
/// </summary>
internal struct FileHeader
{
    internal int Width;
    internal int Height;
    internal byte Flags;
}
