/// <summary>
/// A value handed to a native callback as native code passes it: one pointer-sized value.
/// </summary>
internal struct NativeValue
{
    public nint Value;
}
