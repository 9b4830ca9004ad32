using System;

/// <summary>
/// Gives access to a native buffer made of a header, data and a trailer.
/// </summary>
internal sealed class NativeBuffer2
{
    public int ElementCount;
    public IntPtr DataPointer;
    public IntPtr HeaderPointer;
    public IntPtr TrailerPointer;
    public FontHeader Category;

    public unsafe NativeBuffer2(int elementCount, IntPtr dataPointer, IntPtr trailerPointer, IntPtr headerPointer)
    {
        ElementCount = elementCount;
        DataPointer = dataPointer;
        TrailerPointer = trailerPointer;
        HeaderPointer = headerPointer;
        // Reads the header as soon as the object is built, so headerPointer must point to a valid
        // header when the constructor is called; the zero check in GetLength does not guard this.
        Category = GetHeaderPointer()->Category;
    }

    public unsafe DataHeader* GetDataPointer()
    {
        return (DataHeader*)DataPointer.ToPointer();
    }

    public unsafe BufferHeader* GetHeaderPointer()
    {
        return (BufferHeader*)HeaderPointer.ToPointer();
    }

    public unsafe GlyphMetrics* GetTrailerPointer()
    {
        return (GlyphMetrics*)TrailerPointer.ToPointer();
    }

    /// <summary>
    /// Returns the length stored in the header.
    /// </summary>
    public unsafe int GetLength()
    {
        // A zero header pointer would be dereferenced as address zero, so it is rejected before
        // the read.
        if (HeaderPointer == IntPtr.Zero)
        {
            throw new InvalidOperationException();
        }

        return GetHeaderPointer()->Length;
    }
}
