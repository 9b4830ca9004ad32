/*
 * Compares Items with Item.DeepEquals and hashes them with ComputeHash, giving null the hash 0.
 */
using System.Collections.Generic;

internal sealed class RecordComparer : IEqualityComparer<Item>
{
    public bool Equals(Item x, Item y)
    {
        return Item.DeepEquals(x, y);
    }

    public int GetHashCode(Item obj)
    {
        if (obj == null)
        {
            return 0;
        }
        return obj.ComputeHash();
    }
}
