using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Numbers the project items: an item gets the next free id the first time it is asked for, and
/// keeps it for the rest of the session, so the id finds the same item again.
/// </summary>
internal sealed class IdOrderResolver : IOrderResolver, IIdConverter
{
    private readonly Dictionary<IPropertyProvider, int> idsByItem = new Dictionary<IPropertyProvider, int>();

    private readonly Dictionary<int, IPropertyProvider> itemsById = new Dictionary<int, IPropertyProvider>();

    private int nextId;

    int IOrderResolver.GetOrder(IPropertyProvider item)
    {
        return this.ToId(item);
    }

    int IOrderResolver.NextOrder()
    {
        return this.nextId;
    }

    void IOrderResolver.SetOrder(IPropertyProvider item, int order)
    {
        if (this.idsByItem.TryGetValue(item, out var old))
            this.itemsById.Remove(old);
        this.idsByItem[item] = order;
        this.itemsById[order] = item;
        if (order >= this.nextId)
            this.nextId = order + 1;
    }

    int IIdConverter.ToId(IPropertyProvider item)
    {
        return this.ToId(item);
    }

    IPropertyProvider IIdConverter.FromId(int id)
    {
        return this.itemsById[id];
    }

    IEnumerable<int> IIdConverter.ToIds(IEnumerable<IPropertyProvider> items)
    {
        return items.Select(this.ToId).ToList();
    }

    IEnumerable<IPropertyProvider> IIdConverter.FromIds(IEnumerable<int> ids)
    {
        return ids.Select(id => this.itemsById[id]).ToList();
    }

    private int ToId(IPropertyProvider item)
    {
        if (!this.idsByItem.TryGetValue(item, out var id))
        {
            id = this.nextId++;
            this.idsByItem.Add(item, id);
            this.itemsById.Add(id, item);
        }

        return id;
    }
}
