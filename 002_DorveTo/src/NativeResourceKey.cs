/// <summary>
/// The handle of a native drawing resource (a brush) as native code passes it: one pointer-sized value.
/// </summary>
internal struct NativeResourceKey
{
    public nint Handle;
}
