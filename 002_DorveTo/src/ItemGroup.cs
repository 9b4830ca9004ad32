/*
 * Holds one primary ReadOnlyPointList plus further ones; the constructor copies items into a new
 * list through ToList, so the source sequence is enumerated only once.
 */
using System.Collections.Generic;
using System.Linq;

internal sealed class ItemGroup
{
    private readonly ReadOnlyPointList primary;

    private readonly IReadOnlyList<ReadOnlyPointList> items;

    internal ItemGroup(ReadOnlyPointList primary, IEnumerable<ReadOnlyPointList> items)
    {
        this.primary = primary;
        this.items = items.ToList();
    }

    public ReadOnlyPointList GetPrimary() => this.primary;

    public IReadOnlyList<ReadOnlyPointList> GetItems() => this.items;
}
