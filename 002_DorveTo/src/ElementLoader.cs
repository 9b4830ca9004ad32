/*
 * Finds a native GLX visual for a requested pixel format and reports the format actually granted.
 * LoadElement first tries a framebuffer configuration and takes its visual, then falls back to the
 * older visual chooser. When both fail, ReflectionBinder.TryAdvance changes the request and the
 * loop retries; when it cannot, an exception is thrown. The chosen visual is copied into a
 * StateSnapshot, and ReadMode queries its attributes to build the returned description.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

internal sealed class ElementLoader
{
    public AssemblyInfo LoadElement(AssemblyInfo mode, out IntPtr visual, out IntPtr fbConfig)
    {
        // data is the request the loop works on; TryAdvance may replace it through ref after each
        // failed attempt.
        AssemblyInfo data	= new AssemblyInfo(mode);

        visual					= IntPtr.Zero;
        fbConfig				= IntPtr.Zero;

        IntPtr		display		= NativeDisplayFactory.GetDefaultDisplay();

        do
        {
            fbConfig				= ChooseFramebufferConfig(data);

            if (fbConfig != IntPtr.Zero)
                visual				= GlxInterop.glXGetVisualFromFBConfig(display, fbConfig);

            // The fallback runs when no framebuffer config was found or it gave no visual, for
            // example when the glXChooseFBConfig entry point is missing.
            if (visual == IntPtr.Zero)
                visual				= ChooseVisual(data);

            // The request is changed only when both lookups failed. A false return means nothing
            // is left to try, so the loop stops with an exception instead of repeating the same
            // request forever.
            if (visual == IntPtr.Zero && !ReflectionBinder.TryAdvance(ref data))
                throw new ItemException(StringResolver.ResolveString(-1973089378));

        } while (visual == IntPtr.Zero);

        // Marshal.PtrToStructure copies the native visual structure into a managed StateSnapshot,
        // which ReadMode passes by ref to every glXGetConfig call.
        var			info			= (StateSnapshot)Marshal.PtrToStructure(visual, typeof(StateSnapshot));
        AssemblyInfo resultData	= ReadMode(display, ref info);

        return resultData;
    }

    /// <summary>
    /// Queries each property of the visual one at a time and packs them into a new description
    /// keyed by the visual id. The double-buffer flag becomes a buffer count: a reported 1 gives 2
    /// buffers and 0 gives 1. Any nonzero stereo value becomes true.
    /// </summary>
    private static AssemblyInfo ReadMode(IntPtr display, ref StateSnapshot info)
    {
        int			alpha;
        int			red;
        int			green;
        int			blue;
        int			accumAlpha;
        int			accumRed;
        int			accumGreen;
        int			accumBlue;
        int			depth;
        int			stencil;
        int			samples;
        int			doubleBuffer;
        int			stereo;

        GlxInterop.glXGetConfig(display, ref info, GlxAttribute.AlphaSize, out alpha);
        GlxInterop.glXGetConfig(display, ref info, GlxAttribute.RedSize, out red);
        GlxInterop.glXGetConfig(display, ref info, GlxAttribute.GreenSize, out green);
        GlxInterop.glXGetConfig(display, ref info, GlxAttribute.BlueSize, out blue);
        GlxInterop.glXGetConfig(display, ref info, GlxAttribute.AccumAlphaSize, out accumAlpha);
        GlxInterop.glXGetConfig(display, ref info, GlxAttribute.AccumRedSize, out accumRed);
        GlxInterop.glXGetConfig(display, ref info, GlxAttribute.AccumGreenSize, out accumGreen);
        GlxInterop.glXGetConfig(display, ref info, GlxAttribute.AccumBlueSize, out accumBlue);
        GlxInterop.glXGetConfig(display, ref info, GlxAttribute.DepthSize, out depth);
        GlxInterop.glXGetConfig(display, ref info, GlxAttribute.StencilSize, out stencil);
        GlxInterop.glXGetConfig(display, ref info, GlxAttribute.Samples, out samples);
        GlxInterop.glXGetConfig(display, ref info, GlxAttribute.DoubleBuffer, out doubleBuffer);
        GlxInterop.glXGetConfig(display, ref info, GlxAttribute.Stereo, out stereo);

        var data = new AssemblyInfo(new IntPtr?(info.VisualId), new ColorChannels(red, green, blue, alpha), depth, stencil, samples, new ColorChannels(accumRed, accumGreen, accumBlue, accumAlpha), doubleBuffer + 1, stereo != 0);
        return data;
    }

    /// <summary>
    /// Builds a zero-terminated attribute list and returns the first matching framebuffer config,
    /// or zero. Each tag is followed by its value, and parts of the request that are zero or off
    /// add nothing to the list.
    /// </summary>
    private unsafe IntPtr ChooseFramebufferConfig(AssemblyInfo mode)
    {
        List<int>	attributes		= new List<int>();

        if (mode.GetColor().GetBitsPerPixel() > 0)
        {
            // Indexed colour formats skip this pair, while other formats add it with the value 1.
            if (!mode.GetColor().IsIndexed())
            {
                attributes.Add(32785);
                attributes.Add(1);
            }
            attributes.Add(8);
            attributes.Add(mode.GetColor().GetRed());
            attributes.Add(9);
            attributes.Add(mode.GetColor().GetGreen());
            attributes.Add(10);
            attributes.Add(mode.GetColor().GetBlue());
            attributes.Add(11);
            attributes.Add(mode.GetColor().GetAlpha());
        }

        if (mode.GetDepth() > 0)
        {
            attributes.Add(12);
            attributes.Add(mode.GetDepth());
        }

        if (mode.GetBuffers() > 1)
        {
            attributes.Add(5);
            attributes.Add(1);
        }

        if (mode.GetStencil() > 0)
        {
            attributes.Add(13);
            attributes.Add(mode.GetStencil());
        }

        if (mode.GetAccumulator().GetBitsPerPixel() > 0)
        {
            attributes.Add(17);
            attributes.Add(mode.GetAccumulator().GetAlpha());
            attributes.Add(16);
            attributes.Add(mode.GetAccumulator().GetBlue());
            attributes.Add(15);
            attributes.Add(mode.GetAccumulator().GetGreen());
            attributes.Add(14);
            attributes.Add(mode.GetAccumulator().GetRed());
        }

        // Multisampling adds two pairs: a flag set to 1, then the sample count.
        if (mode.GetSamples() > 0)
        {
            attributes.Add(100000);
            attributes.Add(1);
            attributes.Add(100001);
            attributes.Add(mode.GetSamples());
        }

        if (mode.GetStereo())
        {
            attributes.Add(6);
            attributes.Add(1);
        }

        attributes.Add(0);

        IntPtr		display			= NativeDisplayFactory.GetDefaultDisplay();
        IntPtr		config			= IntPtr.Zero;

        using (NativeScope scope = new NativeScope(display))
        {
            // A missing glXChooseFBConfig entry point is swallowed. config stays zero, so
            // LoadElement falls through to ChooseVisual.
            try
            {
                int		screen			= NativeLibrary2.GetDefaultScreen(display);
                NativeLibrary2.GetRootWindow(display, screen);

                int		count;
                // glXChooseFBConfig returns a native array of matches and their count. Only the
                // first entry is kept, and the array is freed right after it is read.
                IntPtr* configs			= GlxInterop.glXChooseFBConfig(display, screen, attributes.ToArray(), out count);

                if (count > 0 && configs != null)
                {
                    config				= *configs;
                    NativeLibrary2.Free((IntPtr)configs);
                }
            }
            catch (EntryPointNotFoundException)
            { }
        }

        return config;
    }

    /// <summary>
    /// Builds the same request for glXChooseVisual, which takes boolean attributes as a lone tag
    /// with no value. That is why the colour-format, double-buffer and stereo entries add a single
    /// number here instead of a pair.
    /// </summary>
    private IntPtr ChooseVisual(AssemblyInfo mode)
    {
        List<int>	attributes		= new List<int>();

        if (mode.GetColor().GetBitsPerPixel() > 0)
        {
            if (!mode.GetColor().IsIndexed())
                attributes.Add(4);
            attributes.Add(8);
            attributes.Add(mode.GetColor().GetRed());
            attributes.Add(9);
            attributes.Add(mode.GetColor().GetGreen());
            attributes.Add(10);
            attributes.Add(mode.GetColor().GetBlue());
            attributes.Add(11);
            attributes.Add(mode.GetColor().GetAlpha());
        }

        if (mode.GetDepth() > 0)
        {
            attributes.Add(12);
            attributes.Add(mode.GetDepth());
        }

        if (mode.GetBuffers() > 1)
            attributes.Add(5);

        if (mode.GetStencil() > 1)
        {
            attributes.Add(13);
            attributes.Add(mode.GetStencil());
        }

        if (mode.GetAccumulator().GetBitsPerPixel() > 0)
        {
            attributes.Add(17);
            attributes.Add(mode.GetAccumulator().GetAlpha());
            attributes.Add(16);
            attributes.Add(mode.GetAccumulator().GetBlue());
            attributes.Add(15);
            attributes.Add(mode.GetAccumulator().GetGreen());
            attributes.Add(14);
            attributes.Add(mode.GetAccumulator().GetRed());
        }

        if (mode.GetSamples() > 0)
        {
            attributes.Add(100000);
            attributes.Add(1);
            attributes.Add(100001);
            attributes.Add(mode.GetSamples());
        }

        if (mode.GetStereo())
            attributes.Add(6);

        attributes.Add(0);

        IntPtr		display			= NativeDisplayFactory.GetDefaultDisplay();

        // A zero result means no visual matched, and LoadElement then turns to TryAdvance.
        using (NativeScope scope = new NativeScope(display))
            return GlxInterop.glXChooseVisual(display, NativeLibrary2.GetDefaultScreen(display), attributes.ToArray());
    }
}
