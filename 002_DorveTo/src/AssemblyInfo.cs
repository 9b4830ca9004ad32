using System;

/// <summary>
/// Describes an image surface: handle, channel formats, size, bit count and layers.
/// </summary>
internal sealed class AssemblyInfo : IEquatable<AssemblyInfo>
{
    /// <summary>
    /// Equality and hash code depend only on the handle; the other fields are ignored.
    /// </summary>
    private int bitCount;
    private static AssemblyInfo instance;
    private static readonly object syncObject;
    private IntPtr? pointer;
    private ColorChannels primaryFormat;
    private ColorChannels secondaryFormat;
    private int width;
    private int height;
    private bool isSrgb;
    private int layers;

    static AssemblyInfo()
    {
        syncObject = new object();
    }

    internal AssemblyInfo(IntPtr? pointer, ColorChannels primaryFormat, int width, int height, int bitCount, ColorChannels secondaryFormat, int layers, bool isSrgb)
    {
        // All checks run before any field is set; each rejects negatives only, so zero is
        // accepted.
        if (width < 0)
        {
            throw new ArgumentOutOfRangeException(StringResolver.ResolveString(-1973204516), StringResolver.ResolveString(-1973201331));
        }

        if (height < 0)
        {
            throw new ArgumentOutOfRangeException(StringResolver.ResolveString(-1973204509), StringResolver.ResolveString(-1973201331));
        }

        if (layers < 0)
        {
            throw new ArgumentOutOfRangeException(StringResolver.ResolveString(-1973204490), StringResolver.ResolveString(-1973201331));
        }

        if (bitCount < 0)
        {
            throw new ArgumentOutOfRangeException(StringResolver.ResolveString(-1973204483), StringResolver.ResolveString(-1973201331));
        }

        SetHandle(pointer);
        SetPrimaryFormat(primaryFormat);
        SetWidth(width);
        SetHeight(height);
        SetBitCount(bitCount);
        SetSecondaryFormat(secondaryFormat);
        SetLayers(layers);
        SetSrgb(isSrgb);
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

    public ColorChannels GetPrimaryFormat()
    {
        return primaryFormat;
    }

    private void SetPrimaryFormat(ColorChannels value)
    {
        primaryFormat = value;
    }

    public ColorChannels GetSecondaryFormat()
    {
        return secondaryFormat;
    }

    private void SetSecondaryFormat(ColorChannels value)
    {
        secondaryFormat = value;
    }

    public int GetWidth()
    {
        return width;
    }

    private void SetWidth(int value)
    {
        width = value;
    }

    public int GetHeight()
    {
        return height;
    }

    private void SetHeight(int value)
    {
        height = value;
    }

    public int GetBitCount()
    {
        return bitCount;
    }

    private void SetBitCount(int value)
    {
        // Clamped to 0..64; for example, 96 is stored as 64.
        bitCount = CombinatoricsHelper.Clamp(value, 0, 64);
    }

    public bool IsSrgb()
    {
        return isSrgb;
    }

    private void SetSrgb(bool value)
    {
        isSrgb = value;
    }

    public int GetLayers()
    {
        return layers;
    }

    private void SetLayers(int value)
    {
        layers = value;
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
        return string.Format(StringResolver.ResolveString(-1973204608), GetHandle(), GetPrimaryFormat(), GetWidth(), GetHeight(), GetBitCount(), GetSecondaryFormat(), GetLayers(), IsSrgb());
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
