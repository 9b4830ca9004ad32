/*
 * Gathers integer indices in insertion order, keeping duplicates, and hands back the same list as
 * a read-only collection.
 */
using System.Collections.Generic;

internal sealed class IndexCollector
{
    private readonly List<int> _items = new List<int>();

    public IndexCollector()
    {
    }

    public void Add(int index)
    {
        _items.Add(index);
    }

    public IReadOnlyCollection<int> GetItems()
    {
        return _items;
    }
}
