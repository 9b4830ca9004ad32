/*
 * Builds a ring from the geometry of either every data-provider entity or only the visible
 * collection nodes. The result methods pass the gathered points straight to
 * GeometryExtensions5.CreateRing. The solve methods first drop points lying inside closed shapes,
 * then pass points, edges, angle and progress callback to GeometryExtensions5.BuildRingAsync.
 * ExtractOutline does the gathering for all four paths, and fewer than three points makes each of
 * them return null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

internal sealed class SelectionBuilder : IAsyncSolver
{
    private readonly IDataProvider dataProvider;

    private readonly IItemCollection3 itemCollection;

    public SelectionBuilder(IDataProvider dataProvider, IItemCollection3 itemCollection)
    {
        this.dataProvider = dataProvider;
        this.itemCollection = itemCollection;
    }

    /// <summary>
    /// Wraps each entity in an ItemSelection with a null second argument so it enters the same
    /// node-based extraction; interior points are kept on this path.
    /// </summary>
    ItemSequence IAsyncSolver.GetPrimaryResult()
    {
        return BuildRing(this.dataProvider.GetAllEntities().Select(item => new ItemSelection(item, null)));
    }

    ItemSequence IAsyncSolver.GetSecondaryResult()
    {
        return BuildRing(this.GetVisibleItems());
    }

    async Task<ItemSequence> IAsyncSolver.SolveAsync(Angle angle, Func<double, Task> progress)
    {
        return await CollectAsync(this.dataProvider.GetAllEntities().Select(item => new ItemSelection(item, null)), angle, progress);
    }

    async Task<ItemSequence> IAsyncSolver.SolveWithProgressAsync(Angle angle, Func<double, Task> progress)
    {
        return await CollectAsync(this.GetVisibleItems(), angle, progress);
    }

    /// <summary>
    /// Keeps only nodes whose selected item is an IVisibleItem with IsVisible set, dropping other
    /// item types even if they carry geometry. The query is lazy and runs when ExtractOutline
    /// enumerates it.
    /// </summary>
    private IEnumerable<ITreeNode> GetVisibleItems()
    {
        return this.itemCollection.GetItems()
            .Where(node => node.SelectedItem is IVisibleItem visibleItem && visibleItem.IsVisible);
    }

    private static ItemSequence BuildRing(IEnumerable<ITreeNode> items)
    {
        Tuple<IEnumerable<Vector32>, IEnumerable<LineSegment>> outline = ExtractOutline(items, false);
        if (outline == null)
        {
            return null;
        }
        // Only the points reach CreateRing; the collected edges are ignored here.
        return GeometryExtensions5.CreateRing(outline.Item1.ToList());
    }

    private static async Task<ItemSequence> CollectAsync(IEnumerable<ITreeNode> items, Angle angle, Func<double, Task> progress)
    {
        Tuple<IEnumerable<Vector32>, IEnumerable<LineSegment>> outline = ExtractOutline(items, true);
        if (outline == null)
        {
            return null;
        }
        return await GeometryExtensions5.BuildRingAsync(outline.Item1, outline.Item2, angle, progress);
    }

    /// <summary>
    /// Each selected item is handled by the first type it matches: marker style, stroke style,
    /// styled item, point element, then point symbol. Only traced mesh outlines and stroke styles
    /// add a polygon to shapes, the set used later for interior filtering. Items matching none add
    /// nothing.
    /// </summary>
    private static Tuple<IEnumerable<Vector32>, IEnumerable<LineSegment>> ExtractOutline(IEnumerable<ITreeNode> items, bool excludeInterior)
    {
        List<Vector32> points = new List<Vector32>();
        List<LineSegment> segments = new List<LineSegment>();
        List<ReadOnlyPointList> shapes = new List<ReadOnlyPointList>();
        foreach (ITreeNode node in items)
        {
            IPropertyProvider selectedItem = node.SelectedItem;
            IMarkerStyle markerStyle = selectedItem as IMarkerStyle;
            if (markerStyle != null)
            {
                // With no traced outline the whole mesh is used, all points and edges but no
                // shape, so these points are never filtered as interior.
                if (MeshExtensions.TraceOutline(markerStyle.Tin) == null)
                {
                    points.AddRange(markerStyle.Tin.GetPoints());
                    segments.AddRange(MeshExtensions.GetEdges(markerStyle.Tin));
                    continue;
                }
                ItemSequence outline = MeshExtensions.TraceOutline(markerStyle.Tin).GetLeader();
                // A traced outline without a leader skips the item entirely.
                if (outline == null)
                {
                    continue;
                }
                points.AddRange(outline);
                segments.AddRange(GeometryExtensions5.GetEdges(outline));
                shapes.Add(GeometryExtensions5.ToPolygon(outline));
                continue;
            }
            IStrokeStyleProvider strokeStyleProvider = selectedItem as IStrokeStyleProvider;
            if (strokeStyleProvider != null)
            {
                points.AddRange(strokeStyleProvider.GetStrokeStyle());
                segments.AddRange(GeometryExtensions5.GetEdges(strokeStyleProvider.GetStrokeStyle()));
                shapes.Add(GeometryExtensions5.ToPolygon(strokeStyleProvider.GetStrokeStyle()));
                continue;
            }
            IStyledItem styledItem = selectedItem as IStyledItem;
            if (styledItem != null)
            {
                points.AddRange(styledItem.GetStyle());
                segments.AddRange(GeometryExtensions4.GetEdges(styledItem.GetStyle()));
                continue;
            }
            PointElement pointElement = selectedItem as PointElement;
            if (pointElement != null)
            {
                points.Add(pointElement.GetLocation());
                continue;
            }
            IPointSymbol pointSymbol = selectedItem as IPointSymbol;
            if (pointSymbol != null)
            {
                // A symbol node with child items takes points from the geometry of its
                // IPlottedItem children, ignoring other children; without children it uses the
                // symbol's layers.
                IReadOnlyCollection<Vector32> symbolPoints = node.GetItems() != null
                    ? node.GetItems().OfType<IPlottedItem>().Select(item => item.GetGeometry()).ToList()
                    : pointSymbol.GetLayers();
                points.AddRange(symbolPoints);
            }
        }
        // A point is dropped when any shape contains it; the bounding-rectangle test runs first,
        // the polygon test only after it passes, and the loop stops at the first containing shape.
        if (excludeInterior)
        {
            List<Vector32> keptPoints = new List<Vector32>();
            List<Rectangle2> shapeBounds = shapes.Select(shape => GeometryExtensions5.ToShape(shape)).ToList();
            foreach (Vector32 point in points)
            {
                Point2D location = GeometryHelper.ToPoint2D(point);
                bool keep = true;
                for (int i = 0; i < shapes.Count; i++)
                {
                    if (GeometryExtensions.ContainsPoint(shapeBounds[i], location) && GeometryExtensions5.ContainsPoint(shapes[i], location))
                    {
                        keep = false;
                        break;
                    }
                }
                if (keep)
                {
                    keptPoints.Add(point);
                }
            }
            points = keptPoints;
        }
        // A ring needs three points. For example, two PointElement items give two points, so every
        // caller returns null.
        if (points.Count < 3)
        {
            return null;
        }
        return new Tuple<IEnumerable<Vector32>, IEnumerable<LineSegment>>(points, segments);
    }
}
