using System;
using System.Collections.Generic;

/// <summary>
/// Picks the EGL config closest to a requested mode and describes it as an AssemblyInfo whose
/// handle is the config; when EGL offers none, the handle is null.
/// </summary>
internal sealed class SurfaceBuilder2
{
    private const int BufferSize = 0x3020;
    private const int AlphaSize = 0x3021;
    private const int BlueSize = 0x3022;
    private const int GreenSize = 0x3023;
    private const int RedSize = 0x3024;
    private const int DepthSize = 0x3025;
    private const int StencilSize = 0x3026;
    private const int Samples = 0x3031;
    private const int SampleBuffers = 0x3032;
    private const int SurfaceType = 0x3033;
    private const int None = 0x3038;
    private const int RenderableTypeAttribute = 0x3040;

    /// <summary>
    /// The color is a bit count: 32 asks for 8 bits a channel with alpha, 24 for 8 bits without,
    /// 16 for 5-6-5, anything lower for any color. Depth, stencil and samples of zero ask for
    /// none; the accumulator, buffer count and stereo flag are carried over unchanged.
    /// </summary>
    public AssemblyInfo Build(RenderableType surfaceType, IntPtr display, ColorChannels color, int depth, int stencil, int samples,
        ColorChannels accumulator, int buffers, bool stereo, ResolveFlags renderable)
    {
        var attributes = new List<int> { SurfaceType, (int)surfaceType, RenderableTypeAttribute, (int)renderable };
        int bits = (int)color;
        if (bits >= 32)
        {
            attributes.AddRange(new[] { RedSize, 8, GreenSize, 8, BlueSize, 8, AlphaSize, 8 });
        }
        else if (bits >= 24)
        {
            attributes.AddRange(new[] { RedSize, 8, GreenSize, 8, BlueSize, 8 });
        }
        else if (bits >= 16)
        {
            attributes.AddRange(new[] { RedSize, 5, GreenSize, 6, BlueSize, 5 });
        }
        if (depth > 0)
        {
            attributes.AddRange(new[] { DepthSize, depth });
        }
        if (stencil > 0)
        {
            attributes.AddRange(new[] { StencilSize, stencil });
        }
        if (samples > 0)
        {
            attributes.AddRange(new[] { SampleBuffers, 1, Samples, samples });
        }
        attributes.Add(None);

        var configs = new IntPtr[1];
        if (!EglNative.eglChooseConfig(display, attributes.ToArray(), configs, configs.Length, out int count) || count < 1)
        {
            return new AssemblyInfo(null, color, depth, stencil, samples, accumulator, buffers, stereo);
        }

        IntPtr config = configs[0];
        return new AssemblyInfo(config, (ColorChannels)Read(display, config, BufferSize), Read(display, config, DepthSize),
            Read(display, config, StencilSize), Read(display, config, Samples), accumulator, buffers, stereo);
    }

    private static int Read(IntPtr display, IntPtr config, int attribute)
    {
        EglNative.eglGetConfigAttrib(display, config, attribute, out int value);
        return value;
    }
}
