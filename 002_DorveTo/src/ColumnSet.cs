/*
 * Pairs a read-only point list with a read-only integer list and hands both back exactly as given.
 */
using System.Collections.Generic;

internal sealed class ColumnSet
{
    private readonly IReadOnlyList<Point2D> m_items;
    private readonly IReadOnlyList<int> m_indices;

    public ColumnSet(IReadOnlyList<Point2D> items, IReadOnlyList<int> indices)
    {
        // No null checks are made, and the stored references are the ones passed in.
        m_items = items;
        m_indices = indices;
    }

    public IReadOnlyList<Point2D> GetItems()
    {
        return m_items;
    }

    public IReadOnlyList<int> GetIndices()
    {
        return m_indices;
    }
}
