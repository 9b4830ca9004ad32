/// <summary>
/// A native device context handle as native code passes it: one pointer-sized value.
/// </summary>
internal struct NativeDeviceContext2
{
    public nint Handle;
}
