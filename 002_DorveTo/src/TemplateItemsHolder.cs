/*
 * Keeps a collection of tile requests given at construction and hands back that same reference.
 */
using System.Collections.Generic;

internal sealed class TemplateItemsHolder
{
    private readonly IReadOnlyCollection<TileRequest> _items;

    public TemplateItemsHolder(IReadOnlyCollection<TileRequest> items)
    {
        _items = items;
    }

    public IReadOnlyCollection<TileRequest> GetItems()
    {
        return _items;
    }
}
