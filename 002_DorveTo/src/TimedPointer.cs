/// <summary>
/// Header, a flag, four pointer-sized fields and two int counts in sequence.
/// </summary>
internal struct TimedPointer
{
    public NativeEventType Header;
    public nint Pointer1;
    public bool Flag;
    public nint Pointer2;
    public nint Pointer3;
    public nint Pointer4;
    public int Count1;
    public int Count2;
}
