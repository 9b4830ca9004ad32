using System;
using System.Collections.Generic;

internal sealed partial class FontMatcher : IChannelMapper
{
    private readonly IntPtr _deviceContext;

    public FontMatcher(IntPtr deviceContext)
    {
        if (deviceContext == IntPtr.Zero)
        {
            throw new ArgumentException();
        }

        _deviceContext = deviceContext;
    }

    public AssemblyInfo MapRange(ColorChannels primaryFormat, int width, int height, int bitCount, ColorChannels secondaryFormat, int layers, bool srgb)
    {
        var requested = new AssemblyInfo(primaryFormat, width, height, bitCount, secondaryFormat, layers, srgb);

        var result = ChooseWithExtension(_deviceContext, requested)
                     ?? ChooseWithDescriptor(_deviceContext, requested, AccelerationKind.Hardware)
                     ?? ChooseWithDescriptor(_deviceContext, requested, AccelerationKind.Generic)
                     ?? ChooseWithDescriptor(_deviceContext, requested, AccelerationKind.Software);

        if (result == null)
        {
            throw new ItemException(StringResolver.ResolveString(-1973087876));
        }

        return result;
    }

    private AssemblyInfo ChooseWithExtension(IntPtr deviceContext, AssemblyInfo requested)
    {
        AssemblyInfo result = null;
        var current = new AssemblyInfo(requested);

        if (WglInterop.SupportsExtension(StringResolver.ResolveString(-1973087958)))
        {
            if (WglInterop.IsProcAvailable(StringResolver.ResolveString(-1973085122)))
            {
                var formats = new int[1];
                var attributes = new List<int>();
                var retry = false;

                do
                {
                    attributes.Clear();
                    attributes.Add(8195);
                    attributes.Add(8231);
                    attributes.Add(8193);
                    attributes.Add(1);

                    if (current.GetColor().GetRed() > 0)
                    {
                        attributes.Add(8213);
                        attributes.Add(current.GetColor().GetRed());
                    }

                    if (current.GetColor().GetGreen() > 0)
                    {
                        attributes.Add(8215);
                        attributes.Add(current.GetColor().GetGreen());
                    }

                    if (current.GetColor().GetBlue() > 0)
                    {
                        attributes.Add(8217);
                        attributes.Add(current.GetColor().GetBlue());
                    }

                    if (current.GetColor().GetAlpha() > 0)
                    {
                        attributes.Add(8219);
                        attributes.Add(current.GetColor().GetAlpha());
                    }

                    if (current.GetDepth() > 0)
                    {
                        attributes.Add(8226);
                        attributes.Add(current.GetDepth());
                    }

                    if (current.GetStencil() > 0)
                    {
                        attributes.Add(8227);
                        attributes.Add(current.GetStencil());
                    }

                    if (current.GetAccumulator().GetRed() > 0)
                    {
                        attributes.Add(8222);
                        attributes.Add(current.GetAccumulator().GetRed());
                    }

                    if (current.GetAccumulator().GetGreen() > 0)
                    {
                        attributes.Add(8223);
                        attributes.Add(current.GetAccumulator().GetGreen());
                    }

                    if (current.GetAccumulator().GetBlue() > 0)
                    {
                        attributes.Add(8224);
                        attributes.Add(current.GetAccumulator().GetBlue());
                    }

                    if (current.GetAccumulator().GetAlpha() > 0)
                    {
                        attributes.Add(8225);
                        attributes.Add(current.GetAccumulator().GetAlpha());
                    }

                    if (current.GetSamples() > 0 && WglInterop.SupportsExtension(StringResolver.ResolveString(-1973087551)))
                    {
                        attributes.Add(8257);
                        attributes.Add(1);
                        attributes.Add(8258);
                        attributes.Add(current.GetSamples());
                    }

                    if (current.GetBuffers() > 0)
                    {
                        attributes.Add(8209);
                        attributes.Add(current.GetBuffers() > 1 ? 1 : 0);
                    }

                    if (current.GetStereo())
                    {
                        attributes.Add(8210);
                        attributes.Add(1);
                    }

                    attributes.Add(0);
                    attributes.Add(0);

                    float[] floatAttributes = null;

                    if (WglInterop.Arb.ChoosePixelFormat(deviceContext, attributes.ToArray(), floatAttributes, formats.Length, formats, out var count) && count > 0)
                    {
                        result = DescribeMode(deviceContext, formats[0]);
                        retry = false;
                    }
                    else
                    {
                        retry = ReflectionBinder.TryAdvance(ref current);
                    }
                }
                while (retry);
            }
        }

        return result;
    }

    private static bool Compare(int actual, int requested, ref int distance)
    {
        var valid = true;

        if (actual == 0 && requested != 0)
        {
            valid = false;
        }
        else if (actual >= requested)
        {
            distance += actual - requested;
        }
        else
        {
            distance += 8 * Math.Abs(actual - requested);
        }

        return valid;
    }

    private static AccelerationKind GetAcceleration(ref NativeTextMetrics descriptor)
    {
        var kind = AccelerationKind.Hardware;

        if ((descriptor.Font & PixelFormatFlags.GenericFormat) != 0)
        {
            if ((descriptor.Font & PixelFormatFlags.GenericAccelerated) != 0)
            {
                kind = AccelerationKind.Generic;
            }
            else
            {
                kind = AccelerationKind.Software;
            }
        }

        return kind;
    }

    private AssemblyInfo ChooseWithDescriptor(IntPtr deviceContext, AssemblyInfo requested, AccelerationKind acceleration)
    {
        var descriptor = default(NativeTextMetrics);

        var required = PixelFormatFlags.DrawToWindow | PixelFormatFlags.SupportOpenGl;

        if (requested.GetStereo())
        {
            required |= PixelFormatFlags.Stereo;
        }

        if (Environment.OSVersion.Version.Major >= 6 && acceleration != AccelerationKind.Software)
        {
            required |= PixelFormatFlags.SupportComposition;
        }

        var count = NativeDisplay.DescribePixelFormat(deviceContext, 1, NativeStructSizes.ShortStructSize, ref descriptor);
        var best = 0;
        var bestDistance = int.MaxValue;

        for (var index = 1; index <= count; index++)
        {
            var distance = 0;
            var valid = NativeDisplay.DescribePixelFormat(deviceContext, index, NativeStructSizes.ShortStructSize, ref descriptor) != 0;
            valid &= GetAcceleration(ref descriptor) == acceleration;
            valid &= (descriptor.Font & required) == required;
            valid &= descriptor.PixelType == PixelKind.Rgba;

            if ((descriptor.Font & PixelFormatFlags.DoubleBuffer) == 0 && requested.GetBuffers() > 1)
            {
                distance += 1000;
            }

            valid &= Compare(descriptor.Alpha, requested.GetColor().GetBitsPerPixel(), ref distance);
            valid &= Compare(descriptor.RedBits, requested.GetColor().GetRed(), ref distance);
            valid &= Compare(descriptor.Blue, requested.GetColor().GetGreen(), ref distance);
            valid &= Compare(descriptor.BlueBits, requested.GetColor().GetBlue(), ref distance);
            valid &= Compare(descriptor.AlphaBits, requested.GetColor().GetAlpha(), ref distance);
            valid &= Compare(descriptor.AccumBits, requested.GetAccumulator().GetBitsPerPixel(), ref distance);
            valid &= Compare(descriptor.Scale, requested.GetAccumulator().GetRed(), ref distance);
            valid &= Compare(descriptor.AccumGreenBits, requested.GetAccumulator().GetGreen(), ref distance);
            valid &= Compare(descriptor.AccumBlueBits, requested.GetAccumulator().GetBlue(), ref distance);
            valid &= Compare(descriptor.Level, requested.GetAccumulator().GetAlpha(), ref distance);
            valid &= Compare(descriptor.Depth, requested.GetDepth(), ref distance);
            valid &= Compare(descriptor.StencilBits, requested.GetStencil(), ref distance);

            if (valid && distance < bestDistance)
            {
                best = index;
                bestDistance = distance;
            }
        }

        return CreateFromDescriptor(deviceContext, ref descriptor, best);
    }

    private static AssemblyInfo CreateFromDescriptor(IntPtr deviceContext, ref NativeTextMetrics descriptor, int index)
    {
        AssemblyInfo mode = null;

        if (NativeDisplay.DescribePixelFormat(deviceContext, index, descriptor.Width, ref descriptor) > 0)
        {
            mode = new AssemblyInfo(
                new IntPtr(index),
                new ColorChannels(descriptor.RedBits, descriptor.Blue, descriptor.BlueBits, descriptor.AlphaBits),
                descriptor.Depth,
                descriptor.StencilBits,
                0,
                new ColorChannels(descriptor.Scale, descriptor.AccumGreenBits, descriptor.AccumBlueBits, descriptor.Level),
                (descriptor.Font & PixelFormatFlags.DoubleBuffer) != 0 ? 2 : 1,
                (descriptor.Font & PixelFormatFlags.Stereo) != 0);
        }

        return mode;
    }
}
