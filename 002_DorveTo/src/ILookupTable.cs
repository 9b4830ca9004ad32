/// <summary>
/// Index-based lookups of entries, slots and labels, plus a float range check.
/// </summary>
internal interface ILookupTable
{
    TileDefinition GetEntry(int index);
    EntryDescriptor GetSlot(int index);
    string GetLabel(int index);
    bool IsInRange(int index, float minimum, float maximum);
}
