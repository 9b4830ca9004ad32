/*
 * Tests one plotted item against a point-list area as a visitor. Each Visit overload records
 * whether any point of the item's geometry falls inside the area, within the tolerance of
 * ContainsPointWithTolerance. Points are flattened with ToPlanarPoint before each test. After a
 * Visit call, HasMatches and GetMatchedItems report the result; the next Visit overwrites both, so
 * they describe only the last item visited. Only the IPointSymbol overload fills the matched list.
 * Several item kinds always report no match.
 */
using System.Collections.Generic;
using System.Linq;

internal sealed class MatchingItemsVisitor : ItemVisitor2
{
    private readonly ReadOnlyPointList _area;
    private bool _hasMatches;
    /// <summary>
    /// Null whenever no per-feature result applies; holds a list only for point symbols that have
    /// matches.
    /// </summary>
    private IReadOnlyCollection<IPlottedItem> _matchedItems;

    public MatchingItemsVisitor(ReadOnlyPointList area)
    {
        _area = area;
    }

    public bool HasMatches()
    {
        return _hasMatches;
    }

    private void SetHasMatches(bool value)
    {
        _hasMatches = value;
    }

    public IReadOnlyCollection<IPlottedItem> GetMatchedItems()
    {
        return _matchedItems;
    }

    public void SetMatchedItems(IReadOnlyCollection<IPlottedItem> items)
    {
        _matchedItems = items;
    }

    public override void Visit(PointElement item)
    {
        SetHasMatches(GeometryExtensions5.ContainsPointWithTolerance(_area, GeometryHelper.ToPlanarPoint(item.GetLocation())));
        SetMatchedItems(null);
    }

    public override void Visit(IStyledItem item)
    {
        // Any stops at the first style point found inside the area.
        SetHasMatches(item.GetStyle().Any(point => GeometryExtensions5.ContainsPointWithTolerance(_area, GeometryHelper.ToPlanarPoint(point))));
        SetMatchedItems(null);
    }

    public override void Visit(IStrokeStyleProvider item)
    {
        SetHasMatches(item.GetStrokeStyle().Any(point => GeometryExtensions5.ContainsPointWithTolerance(_area, GeometryHelper.ToPlanarPoint(point))));
        SetMatchedItems(null);
    }

    public override void Visit(IMarkerStyle item)
    {
        // Tests the points returned by the item's Tin.
        SetHasMatches(item.Tin.GetPoints().Any(point => GeometryExtensions5.ContainsPointWithTolerance(_area, GeometryHelper.ToPlanarPoint(point))));
        SetMatchedItems(null);
    }

    public override void Visit(ITerrainSource item)
    {
        SetHasMatches(false);
        SetMatchedItems(null);
    }

    public override void Visit(IDocumentModel2 item)
    {
        SetHasMatches(false);
        SetMatchedItems(null);
    }

    public override void Visit(IScalableItem item)
    {
        SetHasMatches(false);
        SetMatchedItems(null);
    }

    public override void Visit(IColorLayer item)
    {
        SetHasMatches(false);
        SetMatchedItems(null);
    }

    public override void Visit(AccountEvent item)
    {
        SetHasMatches(item.Polyline3D.Any(point => GeometryExtensions5.ContainsPointWithTolerance(_area, GeometryHelper.ToPlanarPoint(point))));
        SetMatchedItems(null);
    }

    public override void Visit(PositionItem item)
    {
        SetHasMatches(false);
        SetMatchedItems(null);
    }

    public override void Visit(ICompositeItem item)
    {
        SetHasMatches(false);
        SetMatchedItems(null);
    }

    public override void Visit(IScopedItem item)
    {
        SetHasMatches(false);
        SetMatchedItems(null);
    }

    public override void Visit(IPointSymbol item)
    {
        // Keeps each feature whose geometry lies in the area, so callers learn which features
        // matched, not only that one did.
        List<IPlottedItem> matches = item.GetFeatures()
            .Where(feature => GeometryExtensions5.ContainsPointWithTolerance(_area, GeometryHelper.ToPlanarPoint(feature.GetGeometry())))
            .ToList();
        // An empty match list is reported as null rather than as an empty collection.
        if (matches.Any())
        {
            SetHasMatches(true);
            SetMatchedItems(matches);
            return;
        }
        SetHasMatches(false);
        SetMatchedItems(null);
    }

    public override void Visit(AreaResult item)
    {
        SetHasMatches(false);
        SetMatchedItems(null);
    }

    public override void Visit(IStyledLayer item)
    {
        SetHasMatches(false);
        SetMatchedItems(null);
    }
}
