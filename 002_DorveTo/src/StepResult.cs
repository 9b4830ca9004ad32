using System;
using System.Collections.Generic;
using System.Reactive.Subjects;

/// <summary>
/// The terrain and terrain image sources of the project, one set per terrain state. The layer
/// coordinator hands in how to build each state's terrain (item entries) and image (grid layouts),
/// which state is current, and which regions changed; the tools ask for a surface or an image of a
/// state (null meaning the current one), or for the height at a place.
/// </summary>
internal sealed class StepResult : IPagedSource, IJobSource, ISelectionEditor
{
    private readonly object gate = new object();
    private readonly Dictionary<int, ItemEntry> entries = new Dictionary<int, ItemEntry>();
    private readonly Dictionary<int, GridLayout> layouts = new Dictionary<int, GridLayout>();
    private readonly Dictionary<int, TiledSurfaceCache> lookups = new Dictionary<int, TiledSurfaceCache>();
    private readonly Subject<IReadOnlyList<Tuple<Rectangle2, int>>> terrainChanges = new Subject<IReadOnlyList<Tuple<Rectangle2, int>>>();
    private readonly Subject<IReadOnlyList<Tuple<Rectangle2, int>>> imageChanges = new Subject<IReadOnlyList<Tuple<Rectangle2, int>>>();
    private int pageIndex;

    /// <summary>
    /// Makes a terrain state the current one.
    /// </summary>
    void ISelectionEditor.SetPageIndex(int index)
    {
        lock (gate)
        {
            pageIndex = index;
        }
    }

    /// <summary>
    /// Drops the sources of a terrain state that is gone.
    /// </summary>
    void ISelectionEditor.SetSelectedIndex(int index)
    {
        lock (gate)
        {
            entries.Remove(index);
            layouts.Remove(index);
            if (lookups.TryGetValue(index, out TiledSurfaceCache lookup))
            {
                lookups.Remove(index);
                ((IDisposable)lookup).Dispose();
            }
        }
    }

    /// <summary>
    /// Sets how a terrain state's terrain is built; its height lookup is rebuilt to match.
    /// </summary>
    void ISelectionEditor.AddItem(ItemEntry item)
    {
        lock (gate)
        {
            entries[item.Index()] = item;
            if (lookups.TryGetValue(item.Index(), out TiledSurfaceCache lookup))
            {
                lookup.Reconfigure(item);
            }
        }
    }

    /// <summary>
    /// The terrain changed in these regions (each with its state).
    /// </summary>
    void ISelectionEditor.AddWeightedItems(IReadOnlyList<Tuple<Rectangle2, int>> items)
    {
        lock (gate)
        {
            foreach (Tuple<Rectangle2, int> item in items)
            {
                if (entries.TryGetValue(item.Item2, out ItemEntry entry) && lookups.TryGetValue(item.Item2, out TiledSurfaceCache lookup))
                {
                    lookup.Reconfigure(entry);
                }
            }
        }
        terrainChanges.OnNext(items);
    }

    /// <summary>
    /// Sets how the current terrain state's image is built.
    /// </summary>
    void ISelectionEditor.RemoveItem(GridLayout item)
    {
        lock (gate)
        {
            layouts[pageIndex] = item;
        }
    }

    /// <summary>
    /// The image changed in these regions (each with its state).
    /// </summary>
    void ISelectionEditor.RemoveWeightedItems(IReadOnlyList<Tuple<Rectangle2, int>> items)
    {
        imageChanges.OnNext(items);
    }

    void ISelectionEditor.ClearItems()
    {
        lock (gate)
        {
            entries.Clear();
            layouts.Clear();
            foreach (TiledSurfaceCache lookup in lookups.Values)
            {
                ((IDisposable)lookup).Dispose();
            }
            lookups.Clear();
        }
    }

    IObservable<IReadOnlyList<Tuple<Rectangle2, int>>> IPagedSource.ObserveCounts() => terrainChanges;

    /// <summary>
    /// The place with the terrain height of a state (the current one for null) under it.
    /// </summary>
    Vector32 IPagedSource.GetPage(Point2D point, int? pageSize)
    {
        TiledSurfaceCache lookup;
        lock (gate)
        {
            int index = pageSize ?? pageIndex;
            if (!lookups.TryGetValue(index, out lookup))
            {
                lookup = new TiledSurfaceCache(index, entries.TryGetValue(index, out ItemEntry entry) ? entry : null);
                lookups.Add(index, lookup);
            }
        }
        return ((IMeasurementSource)lookup).GetCoordinateWithValue(point);
    }

    /// <summary>
    /// A new terrain surface of a state (the current one for null), holding the given number of
    /// blocks in its cache; the caller disposes it.
    /// </summary>
    IMeasurementSource IPagedSource.GetItemAt(int? page, int index)
    {
        lock (gate)
        {
            int state = page ?? pageIndex;
            return new TiledSurfaceCache(state, entries.TryGetValue(state, out ItemEntry entry) ? entry : null, index);
        }
    }

    IMeasurementSource IPagedSource.GetItem(ItemEntry entry) => new TiledSurfaceCache(null, entry);

    IObservable<IReadOnlyList<Tuple<Rectangle2, int>>> IJobSource.ObserveBatches() => imageChanges;

    /// <summary>
    /// A new terrain image of a state (the current one for null); the caller disposes it.
    /// </summary>
    IRasterGrid IJobSource.GetBatch(int? index)
    {
        lock (gate)
        {
            int state = index ?? pageIndex;
            return new TiledImageCache(state, layouts.TryGetValue(state, out GridLayout layout) ? layout : null);
        }
    }
}
