/*
 * An index over items of type T. It enumerates items, tests emptiness, computes an area from three
 * items, gets a segment between two items, and finds the nearest point to an item.
 */
using System.Collections.Generic;

internal interface ISpatialIndex<T>
{
    IEnumerable<T> GetItems();
    bool IsEmpty();
    double ComputeArea(T first, T second, T third);
    PointPair2 GetSegment(T start, T end);
    Point2D GetNearest(T item);
}
