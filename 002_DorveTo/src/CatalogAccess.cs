using System;

/// <summary>
/// Static access to a lookup table fetched once on first use of the class.
/// </summary>
internal sealed class CatalogAccess
{
    static readonly ILookupTable lookup = ServiceLocator.GetPrimaryProvider().GetContext();

    public static EntryDescriptor GetTileAt(int index)
    {
        // Only negative indices are rejected here; upper bounds are left to the lookup.
        if (index < 0)
        {
            throw new IndexOutOfRangeException();
        }

        return lookup.GetSlot(index);
    }

    public static TileDefinition GetDefinition(int index)
    {
        return lookup.GetEntry(index);
    }

    public static bool TestPoint(int index, float x, float y)
    {
        return lookup.IsInRange(index, x, y);
    }

    public static string GetName(int i)
    {
        return lookup.GetLabel(i);
    }
}
