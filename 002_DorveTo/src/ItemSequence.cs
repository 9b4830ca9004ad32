/*
 * Presents a sequence of Vector32 items as a read-only indexed list; indexing outside the list
 * throws as List<T> does.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

internal sealed class ItemSequence : IReadOnlyList<Vector32>
{
    private readonly List<Vector32> _items;

    internal ItemSequence(IEnumerable<Vector32> items)
    {
        // ToList enumerates the input once into a new list, so later changes to the source are not
        // seen here.
        _items = items.ToList();
    }

    public int Count
    {
        get { return _items.Count; }
    }

    public Vector32 this[int index]
    {
        get { return _items[index]; }
    }

    public IEnumerator<Vector32> GetEnumerator()
    {
        return _items.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
