/// <summary>
/// Six integer fields for edges and size, accessible only within this assembly.
/// </summary>
internal struct NativeGridInfo
{
    internal int Left;
    internal int Top;
    internal int Right;
    internal int Bottom;
    internal int Width;
    internal int Height;
}
