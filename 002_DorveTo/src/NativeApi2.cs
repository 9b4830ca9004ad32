using System.Runtime.InteropServices;

/// <summary>
/// The SDL2 video calls that list the screens and their display modes (SDL_GetNumVideoDisplays,
/// SDL_GetDisplayBounds, SDL_GetDesktopDisplayMode, SDL_GetNumDisplayModes, SDL_GetDisplayMode,
/// SDL_PixelFormatEnumToMasks).
/// </summary>
internal static class NativeApi2
{
    private const string Library = "SDL2";

    [DllImport(Library, EntryPoint = "SDL_GetNumVideoDisplays", CallingConvention = CallingConvention.Cdecl)]
    public static extern int GetScreenCount();

    [DllImport(Library, EntryPoint = "SDL_GetDisplayBounds", CallingConvention = CallingConvention.Cdecl)]
    public static extern int GetScreenInfo(int displayIndex, out ScreenInfo bounds);

    [DllImport(Library, EntryPoint = "SDL_GetDesktopDisplayMode", CallingConvention = CallingConvention.Cdecl)]
    public static extern int GetPrimaryViewport(int displayIndex, out Viewport2 mode);

    [DllImport(Library, EntryPoint = "SDL_GetNumDisplayModes", CallingConvention = CallingConvention.Cdecl)]
    public static extern int GetViewportCount(int displayIndex);

    [DllImport(Library, EntryPoint = "SDL_GetDisplayMode", CallingConvention = CallingConvention.Cdecl)]
    public static extern int GetViewport(int displayIndex, int modeIndex, out Viewport2 mode);

    /// <summary>
    /// Splits a pixel format code into its bits per pixel and its red, green, blue and alpha masks.
    /// </summary>
    [DllImport(Library, EntryPoint = "SDL_PixelFormatEnumToMasks", CallingConvention = CallingConvention.Cdecl)]
    public static extern bool DecodeHandle(
        uint format, out int bitsPerPixel, out uint red, out uint green, out uint blue, out uint alpha);
}
