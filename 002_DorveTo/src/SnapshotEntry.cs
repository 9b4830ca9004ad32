/// <summary>
/// Value record grouping an ItemIdList, an ItemRef, a SnapshotMeta and an unsigned version.
/// </summary>
internal struct SnapshotEntry
{
    public ItemIdList Items;
    public ItemRef Value;
    public SnapshotMeta Meta;
    public uint Version;
}
