/*
 * Keeps one selected index, a set of selected indices and an index-to-color map, and pushes
 * changes to subscribers through three Rx subjects. Most setters publish and then call the
 * flusher, while Pump resets everything without flushing. Indices reported by the source given to
 * the constructor are dropped from both the set and the map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using DorveTo.Core.Common.Toolkit.Color;

internal sealed class LevelSelection : IIndexSource, IPumpable
{
    private readonly IFlushable flusher;
    /// <summary>
    /// Each change publishes a fresh list copy of the set, while the color map subject below
    /// publishes the live dictionary itself.
    /// </summary>
    private readonly ISubject<IReadOnlyList<int>> selectedIndicesSubject = new Subject<IReadOnlyList<int>>();
    private readonly ISubject<IReadOnlyDictionary<int, Color>> colorMapSubject = new Subject<IReadOnlyDictionary<int, Color>>();
    private readonly ISubject<int?> selectedIndexSubject = new Subject<int?>();
    private readonly IIndexedSource indexedSource;
    private readonly HashSet<int> selectedIndices;
    private readonly Dictionary<int, Color> colorMap;
    private int? selectedIndex;

    public LevelSelection(IFlushable flusher, IIndexedSource indexedSource)
    {
        this.flusher = flusher;
        this.indexedSource = indexedSource;
        // Every index reported by IndexChanges is routed to OnIndexRemoved.
        indexedSource.IndexChanges().Subscribe(new Action<int>(this.OnIndexRemoved));
        this.selectedIndex = null;
        this.selectedIndices = new HashSet<int>();
        this.colorMap = new Dictionary<int, Color>();
    }

    int? IIndexSource.GetSelectedIndex()
    {
        return this.selectedIndex;
    }

    IReadOnlyList<int> IIndexSource.GetSelectedIndices()
    {
        // A new list is built on each call, in HashSet enumeration order rather than the order
        // indices were added.
        return this.selectedIndices.ToList();
    }

    IReadOnlyDictionary<int, Color> IIndexSource.GetColorMap()
    {
        return this.colorMap;
    }

    IObservable<int?> IIndexSource.ObserveSelectedIndex()
    {
        // Each subscriber gets its own DistinctUntilChanged filter, so a repeat of its last value,
        // such as null after null from Pump, is not delivered.
        return Observable.DistinctUntilChanged(this.selectedIndexSubject);
    }

    IObservable<IReadOnlyList<int>> IIndexSource.ObserveSelectedIndices()
    {
        return this.selectedIndicesSubject;
    }

    IObservable<IReadOnlyDictionary<int, Color>> IIndexSource.ObserveColorMap()
    {
        return this.colorMapSubject;
    }

    /// <summary>
    /// Equal values, null included, are ignored, so setting 3 twice publishes once.
    /// </summary>
    void IIndexSource.SetSelectedIndex(int? index)
    {
        if (!this.selectedIndex.HasValue && !index.HasValue)
            return;
        int? current = this.selectedIndex;
        int? nullable2 = index;
        if (current.GetValueOrDefault() == nullable2.GetValueOrDefault() && current.HasValue == nullable2.HasValue)
            return;
        this.selectedIndex = index;
        this.selectedIndexSubject.OnNext(this.selectedIndex);
    }

    /// <summary>
    /// An index that is already selected is ignored, color included, and an existing map entry is
    /// never overwritten here. Only the indices stream fires, then the flusher runs.
    /// </summary>
    void IIndexSource.SetColor(int index, Color color)
    {
        if (this.selectedIndices.Contains(index))
            return;
        if (!this.colorMap.ContainsKey(index))
            this.colorMap.Add(index, color);
        this.selectedIndices.Add(index);
        this.selectedIndicesSubject.OnNext(this.selectedIndices.ToList());
        this.flusher.Flush();
    }

    /// <summary>
    /// Only deselects; the index's color map entry stays.
    /// </summary>
    void IIndexSource.ClearColor(int index)
    {
        this.Deselect(index);
    }

    /// <summary>
    /// Adds or overwrites the color whether or not the index is selected.
    /// </summary>
    void IIndexSource.SetColorForIndex(int index, Color color)
    {
        if (this.colorMap.ContainsKey(index))
            this.colorMap[index] = color;
        else
            this.colorMap.Add(index, color);
        this.colorMapSubject.OnNext(this.colorMap);
        this.flusher.Flush();
    }

    void IPumpable.Pump()
    {
        this.colorMap.Clear();
        this.selectedIndex = null;
        this.selectedIndices.Clear();
        this.colorMapSubject.OnNext(this.colorMap);
        this.selectedIndexSubject.OnNext(this.selectedIndex);
        this.selectedIndicesSubject.OnNext(this.selectedIndices.ToList());
    }

    private void Deselect(int index)
    {
        if (!this.selectedIndices.Contains(index))
            return;
        this.selectedIndices.Remove(index);
        this.selectedIndicesSubject.OnNext(this.selectedIndices.ToList());
        this.flusher.Flush();
    }

    private void RemoveColor(int index)
    {
        if (!this.colorMap.ContainsKey(index))
            return;
        this.colorMap.Remove(index);
        this.colorMapSubject.OnNext(this.colorMap);
        this.flusher.Flush();
    }

    /// <summary>
    /// Deselect and RemoveColor each publish and flush only if the index was present.
    /// </summary>
    private void OnIndexRemoved(int index)
    {
        this.Deselect(index);
        this.RemoveColor(index);
    }
}
