/// <summary>
/// Pairs an owning DocumentHandle with an integer position.
/// </summary>
internal struct Slot
{
	public DocumentHandle Owner;
	public int Position;
}
