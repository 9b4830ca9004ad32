/// <summary>
/// Plain value holding a message kind, a 32-bit flag word and an index.
/// </summary>
internal struct Anchor
{
	public MessageKind Source;
	public uint Flags;
	public int Index;
}
