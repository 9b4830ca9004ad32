using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Holds items keyed by render rectangles, along with a set of pending keys.
/// </summary>
/// <typeparam name="T">
/// The type of item.
/// </typeparam>
internal sealed class KeyedRegistry2<T> where T : new()
{
    private readonly double cellAreaInSquareMeters;
    private readonly HashSet<RenderRect> measuredPoints;
    private readonly Dictionary<RenderRect, T> items;

    public KeyedRegistry2(double cellAreaInSquareMeters)
    {
        this.cellAreaInSquareMeters = cellAreaInSquareMeters;
        this.measuredPoints = [];
        this.items = [];
    }

    /// <summary>
    /// Gets the keys of all items.
    /// </summary>
    /// <returns>
    /// The keys.
    /// </returns>
    public IEnumerable<RenderRect> GetKeys() => items.Keys;

    /// <summary>
    /// Gets the pending keys.
    /// </summary>
    /// <returns>
    /// The pending keys.
    /// </returns>
    public IEnumerable<RenderRect> GetPending() => measuredPoints;

    /// <summary>
    /// Gets the item for a given key.
    /// </summary>
    /// <param name="point">
    /// The key.
    /// </param>
    /// <returns>
    /// The item.
    /// </returns>
    /// <exception cref="KeyNotFoundException">
    /// Thrown when the item doesn't exist.
    /// </exception>
    public T GetValue(RenderRect point) => items[point];

    /// <summary>
    /// Determines whether a key is pending.
    /// </summary>
    /// <param name="point">
    /// The key.
    /// </param>
    /// <returns>
    /// Whether the key is pending.
    /// </returns>
    public bool IsPending(RenderRect point) => measuredPoints.Contains(point);

    /// <summary>
    /// Registers a key as pending and adds a new item for it.
    /// </summary>
    /// <param name="point">
    /// The key, whose height must be zero.
    /// </param>
    public void Register(RenderRect point)
    {
        if (point.Height() != 0) {
            throw new InvalidOperationException(StringResolver.ResolveString(-1973027977));
        }
        measuredPoints.Add(point);
        items.Add(point, new());
    }

    /// <summary>
    /// Removes the items whose keys are ancestors of a given key and adds a new item for that key.
    /// </summary>
    /// <param name="point">
    /// The key.
    /// </param>
    public void ReplaceMatching(RenderRect point)
    {
        foreach (var key in items.Keys.Where(key => TileGrid.IsAncestorOf3D(key, point)).ToArray()) {
            items.Remove(key);
        }
        items.Add(point, new());
    }

    /// <summary>
    /// Replaces the item of a key with new items for each of the key's children.
    /// </summary>
    /// <param name="point">
    /// The key.
    /// </param>
    /// <returns>
    /// The children of the key.
    /// </returns>
    public RenderRect[] Expand(RenderRect point)
    {
        items.Remove(point);
        var children = TileGrid.Children3D(point);
        foreach (var child in children) {
            items.Add(child, new());
        }
        return children;
    }

    /// <summary>
    /// Determines whether an item exists for the specified key.
    /// </summary>
    /// <param name="point">
    /// The key.
    /// </param>
    public bool HasEntry(RenderRect point) => items.ContainsKey(point);

    /// <summary>
    /// Computes the bounds of a key.
    /// </summary>
    /// <param name="point">
    /// The key.
    /// </param>
    /// <returns>
    /// The bounds.
    /// </returns>
    public Envelope ComputeBounds(RenderRect point) => TileGrid.ToBounds3D(point, cellAreaInSquareMeters);

    /// <summary>
    /// Computes the cell size at a given level.
    /// </summary>
    /// <param name="level">
    /// The level.
    /// </param>
    /// <returns>
    /// The cell size.
    /// </returns>
    public double ComputeScale(int level) => TileGrid.CellSize(level, cellAreaInSquareMeters);

    /// <summary>
    /// Removes all keys and items.
    /// </summary>
    public void Reset()
    {
        measuredPoints.Clear();
        items.Clear();
    }
}
