/// <summary>
/// A native object handle as native code passes it: one pointer-sized value.
/// </summary>
internal struct NativeObjectHandle
{
    public nint Handle;
}
