/// <summary>
/// A screen's bounds on the desktop as SDL2 gives them (SDL_Rect): its left and top corner, width
/// and height in pixels.
/// </summary>
internal struct ScreenInfo
{
    public int Left;
    public int Top;
    public int Width;
    public int Height;
}
