/// <summary>
/// Header, three pointer-sized fields, a flag and two int counts.
/// </summary>
internal struct NativeStats
{
    public NativeEventType Header;
    public nint Pointer1;
    public bool Flag;
    public nint Pointer2;
    public nint Pointer3;
    public int Count1;
    public int Count2;
}
