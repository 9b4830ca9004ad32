/*
 * Stores undirected edges between integer ids as lists keyed by the smaller id. For example,
 * AddEdge(5, 2) stores 5 under 2, and both HasEdge(2, 5) and HasEdge(5, 2) find it. A repeated
 * edge is ignored, and lookups scan each list linearly.
 */
using System;
using System.Collections.Generic;

internal sealed class EdgeGraph
{
    private readonly Dictionary<int, IList<int>> edges = new Dictionary<int, IList<int>>();

    public EdgeGraph()
    {
    }

    public bool HasEdge(int first, int second)
    {
        int low = Math.Min(first, second);
        int high = Math.Max(first, second);
        if (!edges.ContainsKey(low))
        {
            return false;
        }
        return edges[low].Contains(high);
    }

    public void AddEdge(int first, int second)
    {
        int low = Math.Min(first, second);
        int high = Math.Max(first, second);
        if (!edges.ContainsKey(low))
        {
            edges.Add(low, new List<int>());
        }
        if (!edges[low].Contains(high))
        {
            edges[low].Add(high);
        }
    }
}
