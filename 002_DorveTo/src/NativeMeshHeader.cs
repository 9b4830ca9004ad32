/// <summary>
/// A mesh header with dimensions, strides, format, mode and an unsafe uint pointer to the data, so
/// it needs an unsafe context.
/// </summary>
internal struct NativeMeshHeader
{
    public uint Width;
    public uint Height;
    public uint Depth;
    public uint RowStride;
    public uint SliceStride;
    public uint Format;
    public uint Mode;
    public unsafe uint* Data;
}
