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

                    if (current.GetPrimaryFormat().GetRed() > 0)
                    {
                        attributes.Add(8213);
                        attributes.Add(current.GetPrimaryFormat().GetRed());
                    }

                    if (current.GetPrimaryFormat().GetGreen() > 0)
                    {
                        attributes.Add(8215);
                        attributes.Add(current.GetPrimaryFormat().GetGreen());
                    }

                    if (current.GetPrimaryFormat().GetBlue() > 0)
                    {
                        attributes.Add(8217);
                        attributes.Add(current.GetPrimaryFormat().GetBlue());
                    }

                    if (current.GetPrimaryFormat().GetAlpha() > 0)
                    {
                        attributes.Add(8219);
                        attributes.Add(current.GetPrimaryFormat().GetAlpha());
                    }

                    if (current.GetWidth() > 0)
                    {
                        attributes.Add(8226);
                        attributes.Add(current.GetWidth());
                    }

                    if (current.GetHeight() > 0)
                    {
                        attributes.Add(8227);
                        attributes.Add(current.GetHeight());
                    }

                    if (current.GetSecondaryFormat().GetRed() > 0)
                    {
                        attributes.Add(8222);
                        attributes.Add(current.GetSecondaryFormat().GetRed());
                    }

                    if (current.GetSecondaryFormat().GetGreen() > 0)
                    {
                        attributes.Add(8223);
                        attributes.Add(current.GetSecondaryFormat().GetGreen());
                    }

                    if (current.GetSecondaryFormat().GetBlue() > 0)
                    {
                        attributes.Add(8224);
                        attributes.Add(current.GetSecondaryFormat().GetBlue());
                    }

                    if (current.GetSecondaryFormat().GetAlpha() > 0)
                    {
                        attributes.Add(8225);
                        attributes.Add(current.GetSecondaryFormat().GetAlpha());
                    }

                    if (current.GetBitCount() > 0 && WglInterop.SupportsExtension(StringResolver.ResolveString(-1973087551)))
                    {
                        attributes.Add(8257);
                        attributes.Add(1);
                        attributes.Add(8258);
                        attributes.Add(current.GetBitCount());
                    }

                    if (current.GetLayers() > 0)
                    {
                        attributes.Add(8209);
                        attributes.Add(current.GetLayers() > 1 ? 1 : 0);
                    }

                    if (current.IsSrgb())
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

        if (requested.IsSrgb())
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

            if ((descriptor.Font & PixelFormatFlags.DoubleBuffer) == 0 && requested.GetLayers() > 1)
            {
                distance += 1000;
            }

            valid &= Compare(descriptor.Alpha, requested.GetPrimaryFormat().GetBitsPerPixel(), ref distance);
            valid &= Compare(descriptor.RedBits, requested.GetPrimaryFormat().GetRed(), ref distance);
            valid &= Compare(descriptor.Blue, requested.GetPrimaryFormat().GetGreen(), ref distance);
            valid &= Compare(descriptor.BlueBits, requested.GetPrimaryFormat().GetBlue(), ref distance);
            valid &= Compare(descriptor.AlphaBits, requested.GetPrimaryFormat().GetAlpha(), ref distance);
            valid &= Compare(descriptor.AccumBits, requested.GetSecondaryFormat().GetBitsPerPixel(), ref distance);
            valid &= Compare(descriptor.Scale, requested.GetSecondaryFormat().GetRed(), ref distance);
            valid &= Compare(descriptor.AccumGreenBits, requested.GetSecondaryFormat().GetGreen(), ref distance);
            valid &= Compare(descriptor.AccumBlueBits, requested.GetSecondaryFormat().GetBlue(), ref distance);
            valid &= Compare(descriptor.Level, requested.GetSecondaryFormat().GetAlpha(), ref distance);
            valid &= Compare(descriptor.Depth, requested.GetWidth(), ref distance);
            valid &= Compare(descriptor.StencilBits, requested.GetHeight(), ref distance);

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
