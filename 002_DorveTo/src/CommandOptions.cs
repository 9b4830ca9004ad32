using System;

/// <summary>
/// Flags for creating a native rendering context and surface.
/// </summary>
[Flags]
internal enum CommandOptions
{
    None = 0,
    Debug = 1 << 0,
    ForwardCompatible = 1 << 1,
    Embedded = 1 << 2,
    Offscreen = 1 << 3,
    SharedSurface = 1 << 4,
    SharedTexture = 1 << 5,
    Forced = 1 << 6,
    UseOpenGl = 1 << 7,
    UseDirect3D9 = 1 << 8,
    UseDirect3D11 = 1 << 9,

    /// <summary>
    /// The flags that pick a translation layer; any of them makes the context an embedded one.
    /// </summary>
    TranslationLayerMask = UseOpenGl | UseDirect3D9 | UseDirect3D11
}
