using System;

/// <summary>
/// Describes a graphics mode: handle, colour and accumulator formats, depth, stencil, samples,
/// buffers and stereo.
/// </summary>
internal sealed class AssemblyInfo : IEquatable<AssemblyInfo>
{
    /// <summary>
    /// Equality and hash code depend only on the handle; the other fields are ignored.
    /// </summary>
    private int samples;
    private static AssemblyInfo instance;
    private static readonly object syncObject;
    private IntPtr? pointer;
    private ColorChannels color;
    private ColorChannels accumulator;
    private int depth;
    private int stencil;
    private bool stereo;
    private int buffers;

    static AssemblyInfo()
    {
        syncObject = new object();
    }

    internal AssemblyInfo(IntPtr? pointer, ColorChannels color, int depth, int stencil, int samples, ColorChannels accumulator, int buffers, bool stereo)
    {
        // All checks run before any field is set; each rejects negatives only, so zero is
        // accepted.
        if (depth < 0)
        {
            throw new ArgumentOutOfRangeException(StringResolver.ResolveString(-1973204516), StringResolver.ResolveString(-1973201331));
        }

        if (stencil < 0)
        {
            throw new ArgumentOutOfRangeException(StringResolver.ResolveString(-1973204509), StringResolver.ResolveString(-1973201331));
        }

        if (buffers < 0)
        {
            throw new ArgumentOutOfRangeException(StringResolver.ResolveString(-1973204490), StringResolver.ResolveString(-1973201331));
        }

        if (samples < 0)
        {
            throw new ArgumentOutOfRangeException(StringResolver.ResolveString(-1973204483), StringResolver.ResolveString(-1973201331));
        }

        SetHandle(pointer);
        SetColor(color);
        SetDepth(depth);
        SetStencil(stencil);
        SetSamples(samples);
        SetAccumulator(accumulator);
        SetBuffers(buffers);
        SetStereo(stereo);
    }

    /// <summary>
    /// Gets the pointer address.
    /// </summary>
    public IntPtr? GetHandle()
    {
        return pointer;
    }

    /// <summary>
    /// Sets the pointer address.
    /// </summary>
    public void SetHandle(IntPtr? value)
    {
        pointer = value;
    }

    public ColorChannels GetColor()
    {
        return color;
    }

    private void SetColor(ColorChannels value)
    {
        color = value;
    }

    public ColorChannels GetAccumulator()
    {
        return accumulator;
    }

    private void SetAccumulator(ColorChannels value)
    {
        accumulator = value;
    }

    public int GetDepth()
    {
        return depth;
    }

    private void SetDepth(int value)
    {
        depth = value;
    }

    public int GetStencil()
    {
        return stencil;
    }

    private void SetStencil(int value)
    {
        stencil = value;
    }

    public int GetSamples()
    {
        return samples;
    }

    private void SetSamples(int value)
    {
        // Clamped to 0..64; for example, 96 is stored as 64.
        samples = CombinatoricsHelper.Clamp(value, 0, 64);
    }

    public bool GetStereo()
    {
        return stereo;
    }

    private void SetStereo(bool value)
    {
        stereo = value;
    }

    public int GetBuffers()
    {
        return buffers;
    }

    private void SetBuffers(int value)
    {
        buffers = value;
    }

    /// <summary>
    /// Gets the singleton.
    /// </summary>
    public static AssemblyInfo GetDefaultInstance()
    {
        // Created once under the lock; every later call returns the same instance.
        lock (syncObject)
        {
            if (instance == null)
            {
                instance = new AssemblyInfo(null, ColorChannels.Rgba, 16, 0, 0, ColorChannels.None, 2, false);
            }

            return instance;
        }
    }

    public override string ToString()
    {
        return string.Format(StringResolver.ResolveString(-1973204608), GetHandle(), GetColor(), GetDepth(), GetStencil(), GetSamples(), GetAccumulator(), GetBuffers(), GetStereo());
    }

    public override int GetHashCode()
    {
        return GetHandle().GetHashCode();
    }

    public override bool Equals(object obj)
    {
        if (obj is AssemblyInfo)
        {
            return Equals((AssemblyInfo)obj);
        }

        return false;
    }

    public bool Equals(AssemblyInfo obj)
    {
        // An instance is always equal to itself.
        if (ReferenceEquals(this, obj))
        {
            return true;
        }

        if (obj == null)
        {
            return false;
        }

        if (GetHandle().HasValue != obj.GetHandle().HasValue)
        {
            return false;
        }

        if (!GetHandle().HasValue)
        {
            return true;
        }

        // With both handles present, only the pointer values are compared.
        return GetHandle().GetValueOrDefault() == obj.GetHandle().GetValueOrDefault();
    }
}
