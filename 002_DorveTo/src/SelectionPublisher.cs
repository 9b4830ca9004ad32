/*
 * Holds the current layer list and publishes a new copy through a Reactive Subject after every
 * AddItems and Clear. A plain Subject keeps no last value, so subscribers see only later changes.
 * GetItems also hands out a copy, so callers cannot change the stored list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;

internal sealed class SelectionPublisher : ICollectionStore
{
    private List<TerrainLayerBase> items;
    private readonly ISubject<IReadOnlyCollection<TerrainLayerBase>> itemsChanges = new Subject<IReadOnlyCollection<TerrainLayerBase>>();

    public SelectionPublisher()
    {
        items = new List<TerrainLayerBase>();
    }

    public IObservable<IReadOnlyCollection<TerrainLayerBase>> ItemsStream()
    {
        return itemsChanges;
    }

    void ICollectionStore.AddItems(IEnumerable<TerrainLayerBase> newItems)
    {
        // Replaces the whole list rather than appending to it.
        items = newItems.ToList();
        itemsChanges.OnNext(items.ToList());
    }

    void ICollectionStore.Clear()
    {
        items.Clear();
        itemsChanges.OnNext(items.ToList());
    }

    IReadOnlyCollection<TerrainLayerBase> ICollectionStore.GetItems()
    {
        return items.ToList();
    }
}
