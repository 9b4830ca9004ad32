using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Tile index that keeps one state object per tile key
/// </summary>
/// <typeparam name="T">state type created for each tile</typeparam>
internal sealed class NodeIndex<T> where T : new()
{
    private readonly double threshold;
    private readonly HashSet<VersionTriple> registered;
    private readonly Dictionary<VersionTriple, T> instances;

    /// <summary>
    /// Creates the index
    /// </summary>
    /// <param name="threshold">base size used for tile bounds and cell sizes</param>
    public NodeIndex(double threshold)
    {
        this.threshold = threshold;
        registered = new HashSet<VersionTriple>();
        instances = new Dictionary<VersionTriple, T>();
    }

    /// <summary>
    /// Returns all keys that hold a state object
    /// </summary>
    public IEnumerable<VersionTriple> GetKeys()
    {
        return instances.Keys;
    }

    /// <summary>
    /// Returns all registered root keys
    /// </summary>
    public IEnumerable<VersionTriple> GetRegistered()
    {
        return registered;
    }

    public double GetThreshold()
    {
        return threshold;
    }

    public T GetInstance(VersionTriple key)
    {
        return instances[key];
    }

    public bool IsRegistered(VersionTriple key)
    {
        return registered.Contains(key);
    }

    /// <summary>
    /// Registers a root key and creates its state object
    /// </summary>
    /// <param name="key">root key</param>
    public void Register(VersionTriple key)
    {
        // Only keys whose patch component is zero can be roots. Others throw before either
        // collection changes.
        if (key.GetPatch() != 0)
        {
            throw new InvalidOperationException(StringResolver.ResolveString(-1973027977));
        }

        registered.Add(key);
        // Registering the same key twice throws here, because Dictionary.Add rejects a duplicate
        // key.
        instances.Add(key, new T());
    }

    /// <summary>
    /// Removes all state objects below the key and creates a fresh one for the key
    /// </summary>
    /// <param name="key">tile key</param>
    public void ResetFor(VersionTriple key)
    {
        // ToList takes a snapshot first, since removing from the dictionary while enumerating its
        // Keys would throw.
        foreach (VersionTriple existing in instances.Keys.Where(k => TileGrid.IsAncestorOf2D(k, key)).ToList())
        {
            instances.Remove(existing);
        }

        // Throws if the key still holds state after the removal above.
        instances.Add(key, new T());
    }

    /// <summary>
    /// Replaces the state object of a key by fresh ones for its children
    /// </summary>
    /// <param name="key">tile key</param>
    /// <returns>the child keys</returns>
    public VersionTriple[] ReplaceWithChildren(VersionTriple key)
    {
        // Removing an absent key is a no-op. The Add below throws if any child already holds
        // state.
        instances.Remove(key);
        VersionTriple[] children = TileGrid.Children2D(key);
        foreach (VersionTriple child in children)
        {
            instances.Add(child, new T());
        }

        return children;
    }

    public bool ContainsInstance(VersionTriple key)
    {
        return instances.ContainsKey(key);
    }

    /// <summary>
    /// Returns the bounds of the key
    /// </summary>
    public Rectangle2 GetRelation(VersionTriple key)
    {
        return TileGrid.ToBounds2D(key, threshold);
    }

    /// <summary>
    /// Returns the cell size for the given level
    /// </summary>
    public double GetWeight(int level)
    {
        return TileGrid.CellSize(level, threshold);
    }

    /// <summary>
    /// Finds the key holding a state object whose bounds contain the point
    /// </summary>
    /// <param name="point">point to look up</param>
    /// <returns>the matching key, or null</returns>
    public VersionTriple? FindMatch(Point2D point)
    {
        // Roots are tried in HashSet order, which is unspecified, and the first match wins.
        foreach (VersionTriple root in registered)
        {
            VersionTriple? found = FindMatchFrom(root, point);
            if (found.HasValue)
            {
                return found;
            }
        }

        return null;
    }

    public void Clear()
    {
        registered.Clear();
        instances.Clear();
    }

    private VersionTriple? FindMatchFrom(VersionTriple key, Point2D point)
    {
        // Descends only into tiles whose bounds contain the point. It stops at the first tile that
        // holds state, so a tile with state hides its descendants.
        if (GeometryExtensions.ContainsPoint(GetRelation(key), point))
        {
            if (ContainsInstance(key))
            {
                return key;
            }

            foreach (VersionTriple child in TileGrid.Children2D(key))
            {
                VersionTriple? found = FindMatchFrom(child, point);
                if (found.HasValue)
                {
                    return found;
                }
            }
        }

        return null;
    }
}
