/// <summary>
/// Holds a header, a flag and three pointer-sized fields followed by 32 byte fields, Channel00
/// through Channel31. When marshalled, the default sequential layout keeps declaration order, so
/// Channel05 sits five bytes after Channel00, and reordering any field changes the marshalled
/// layout.
/// </summary>
internal struct RenderState
{
    public NativeEventType Header;
    public nint Pointer1;
    public bool Flag;
    public nint Pointer2;
    public nint Pointer3;
    public byte Channel00;
    public byte Channel01;
    public byte Channel02;
    public byte Channel03;
    public byte Channel04;
    public byte Channel05;
    public byte Channel06;
    public byte Channel07;
    public byte Channel08;
    public byte Channel09;
    public byte Channel10;
    public byte Channel11;
    public byte Channel12;
    public byte Channel13;
    public byte Channel14;
    public byte Channel15;
    public byte Channel16;
    public byte Channel17;
    public byte Channel18;
    public byte Channel19;
    public byte Channel20;
    public byte Channel21;
    public byte Channel22;
    public byte Channel23;
    public byte Channel24;
    public byte Channel25;
    public byte Channel26;
    public byte Channel27;
    public byte Channel28;
    public byte Channel29;
    public byte Channel30;
    public byte Channel31;
}
