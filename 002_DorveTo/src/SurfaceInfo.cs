/// <summary>
/// Holds a header, five pointer-sized fields, five int counts and two flags; by default each bool
/// marshals as four bytes.
/// </summary>
internal struct SurfaceInfo
{
    public NativeEventType Header;
    public nint Pointer1;
    public bool Flag1;
    public nint Pointer2;
    public nint Pointer3;
    public nint Pointer4;
    public int Count1;
    public int Count2;
    public int Count3;
    public int Count4;
    public int Count5;
    public nint Pointer5;
    public bool Flag2;
}
