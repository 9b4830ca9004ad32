/// <summary>
/// Record fields with three private reserved bytes between the event and the integer data.
/// </summary>
internal struct NativeSessionRecord
{
    public MessageKind Kind;
    public uint Length;
    public uint Sequence;
    public EventKind Event;
    private byte reserved1;
    private byte reserved2;
    private byte reserved3;
    public int Data;
    public int Extra;
}
