/// <summary>
/// The icon handle of a native window as native code passes it: one pointer-sized value.
/// </summary>
internal struct NativeIconInfo
{
    public nint Handle;
}
