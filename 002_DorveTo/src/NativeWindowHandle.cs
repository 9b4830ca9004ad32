/// <summary>
/// A native window handle as native code passes it: one pointer-sized value.
/// </summary>
internal struct NativeWindowHandle
{
    public nint Handle;
}
