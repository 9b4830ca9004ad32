/// <summary>
/// The key code (the layout's meaning of a key, beside its position in ItemIdList) that the
/// windowing library reports in a key event's SnapshotEntry.
/// </summary>
internal enum ItemRef
{
}
