/// <summary>
/// The GLX visual attributes that glXGetConfig and glXQueryDrawable are asked about, under the
/// values of GL/glx.h.
/// </summary>
internal enum GlxAttribute
{
    DoubleBuffer = 5,
    Stereo = 6,
    RedSize = 8,
    GreenSize = 9,
    BlueSize = 10,
    AlphaSize = 11,
    DepthSize = 12,
    StencilSize = 13,
    AccumRedSize = 14,
    AccumGreenSize = 15,
    AccumBlueSize = 16,
    AccumAlphaSize = 17,
    Samples = 100001,
}
