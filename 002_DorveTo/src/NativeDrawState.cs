/// <summary>
/// Sequential value struct for native drawing state. It holds a leading int Size, pointer-sized
/// handles and edges, integer mode and dimensions, and double scale and origin pairs. It also nests
/// brush, font, pen, fill, bounds and shadow structs.
/// </summary>
internal struct NativeDrawState
{
    public int Size;
    public nint Handle;
    public bool IsEnabled;
    public nint Context;
    public int Mode;
    public ViewportParams Brush;
    public nint OffsetX;
    public int Width;
    public int Height;
    public int Depth;
    public nint Left;
    public nint Top;
    public nint Right;
    public double ScaleX;
    public double ScaleY;
    public double OriginX;
    public double OriginY;
    public ViewStyle Font;
    public SlotHandle Pen;
    public BufferDescriptor2 Fill;
    public IntRect2 Bounds;
    public IntRect3 Shadow;
}
