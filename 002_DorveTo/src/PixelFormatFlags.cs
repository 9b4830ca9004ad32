using System;

/// <summary>
/// The capability bits of a Windows pixel format (the flags of PIXELFORMATDESCRIPTOR).
/// </summary>
[Flags]
internal enum PixelFormatFlags
{
    DoubleBuffer = 0x00000001,
    Stereo = 0x00000002,
    DrawToWindow = 0x00000004,
    SupportOpenGl = 0x00000020,
    GenericFormat = 0x00000040,
    GenericAccelerated = 0x00001000,
    SupportComposition = 0x00008000,
}
