using System;
using System.Collections.Generic;

/// <summary>
/// Holds a list of saved project items.
/// </summary>
internal interface ICollectionStore
{
    void AddItems(IEnumerable<TerrainLayerBase> newItems);
    void Clear();
    IReadOnlyCollection<TerrainLayerBase> GetItems();
    IObservable<IReadOnlyCollection<TerrainLayerBase>> ItemsStream();
}
