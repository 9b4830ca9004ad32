/// <summary>
/// Holds a header, six pointer-sized fields, five int counts, a byte and two flags; by default each
/// bool marshals as a four-byte value, not one byte.
/// </summary>
internal struct NativeSnapshot
{
    public NativeEventType Header;
    public nint Pointer1;
    public bool Flag1;
    public nint Pointer2;
    public nint Pointer3;
    public nint Pointer4;
    public nint Pointer5;
    public nint Pointer6;
    public int Count1;
    public int Count2;
    public int Count3;
    public int Count4;
    public int Count5;
    public byte Byte1;
    public bool Flag2;
}
