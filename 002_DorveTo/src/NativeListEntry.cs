/// <summary>
/// The current entry of a native list as native code passes it: one pointer-sized value.
/// </summary>
internal struct NativeListEntry
{
    public nint Handle;
}
