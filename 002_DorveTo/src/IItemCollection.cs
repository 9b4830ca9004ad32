/*
 * Four typed lists, of ScaledPoint, IFeatureSource, Point2D4 and Marker, with empty and sorted
 * flags that have their own setters, and a bounds query. Overloads insert ScaledPoint sequences at
 * an index, taking either two bools or an origin point, and remove points, sources or polygons.
 */
using System.Collections.Generic;

internal interface IItemCollection
{
    List<ScaledPoint> GetFirstItems();

    List<IFeatureSource> GetSecondItems();

    List<Point2D4> GetThirdItems();

    List<Marker> GetFourthItems();

    bool IsEmpty();

    void SetEmpty(bool empty);

    bool IsSorted();

    void SetSorted(bool sorted);

    void Insert(IEnumerable<ScaledPoint> points, int index, bool first, bool second);

    void Insert(IEnumerable<ScaledPoint> points, int index, Point2D4 origin);

    Bounds GetBounds();

    void Remove(ScaledPoint point);

    void Remove(IFeatureSource source, bool flag);

    void Remove(IFeatureSource source, int index);

    void Remove(Polygon2 polygon, bool flag);

    void Remove(Polygon2 polygon, Point2D4 point);
}
