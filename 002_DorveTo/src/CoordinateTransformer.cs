using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DorveTo.Core.Common.Domain.CoordinateSystem;

/// <summary>
/// Converts visited features into the target coordinate system.
/// </summary>
internal sealed class CoordinateTransformer : IFeatureVisitor
{
    private readonly IMeasurementSource source;
    private readonly ICoordinateSystemService coordinateSystemService;
    private readonly CompoundCoordinateSystem target;
    private readonly IDictionary<string, IMeasurementSession> transformations;
    private DrawableItem currentGeometry;

    public CoordinateTransformer(IMeasurementSource source, ICoordinateSystemService coordinateSystemService, CompoundCoordinateSystem target)
    {
        this.source = source;
        this.coordinateSystemService = coordinateSystemService;
        this.target = target;
        this.transformations = new Dictionary<string, IMeasurementSession>();
    }

    public DrawableItem GetCurrentGeometry()
    {
        return currentGeometry;
    }

    private void SetCurrentGeometry(DrawableItem geometry)
    {
        currentGeometry = geometry;
    }

    public override void VisitPoint(PointItem item)
    {
        // Only X and Y are converted; the height comes from the measurement surface at the
        // converted location.
        Point2D converted = GetTransformation(item.GetCoordinateSystem(), item.GetLocation()).Convert(item.GetLocation());
        Vector32 position = source.GetCoordinateWithValue(converted.X, converted.Y);
        SetCurrentGeometry(new PointFeature(item.GetTitle(), item.GetEpsgCode(), item.GetDescription(), target, item.GetColor(), item.GetPointSymbolSize(), position));
    }

    public override void VisitPointFeature(PointFeature item)
    {
        // The first coordinate of the feature is the reference point used to choose the
        // transformation.
        Vector32 position = GetTransformation(item.GetCoordinateSystem(), GeometryHelper.ToPoint2D(item.GetPosition())).Convert(item.GetPosition());
        SetCurrentGeometry(new PointFeature(item.GetTitle(), item.GetEpsgCode(), item.GetDescription(), target, item.GetColor(), item.GetPointSymbolSize(), position));
    }

    public override void VisitPolyline(PolygonShape item)
    {
        // After conversion, polyline vertices get their heights from the surface, turning the 2D
        // shape into a 3D polyline.
        List<Vector32> points = GetTransformation(item.GetCoordinateSystem(), item.GetVertices()[0]).Convert(item.GetVertices()).Select(ToSurfacePoint).ToList();
        SetCurrentGeometry(new Polyline3DFeature(item.GetTitle(), item.GetEpsgCode(), item.GetDescription(), target, item.GetColor(), item.GetLineThickness(), points));
    }

    public override void VisitPolyline3D(Polyline3DFeature item)
    {
        List<Vector32> points = GetTransformation(item.GetCoordinateSystem(), GeometryHelper.ToPoint2D(item.GetPoints()[0])).Convert(item.GetPoints()).ToList();
        SetCurrentGeometry(new Polyline3DFeature(item.GetTitle(), item.GetEpsgCode(), item.GetDescription(), target, item.GetColor(), item.GetLineThickness(), points));
    }

    public override void VisitRing(StyledFeature item)
    {
        ListPair ring = new ListPair(GetTransformation(item.GetCoordinateSystem(), item.GetSource().GetPoints()[0]).Convert(item.GetSource().GetPoints()), item.GetSource().GetLines());
        IReadOnlyList<Point2D> points = ring.GetPoints();
        // Ring points get height 0 and are triangulated; a ring that cannot be meshed leaves the
        // current geometry as null.
        IndexedMesh mesh = MeshExtensions.BuildMeshFromTopology(ring, points.ToDictionary(p => p, p => new Vector32(p.X, p.Y, 0d)));
        if (mesh == null)
        {
            SetCurrentGeometry(null);
            return;
        }

        SetCurrentGeometry(new MeshShape(item.GetTitle(), item.GetEpsgCode(), item.GetDescription(), target, item.GetColor(), item.GetLineThickness(), mesh));
    }

    public override void VisitMesh(MeshShape item)
    {
        // Triangle indices are kept as they are; only the vertex positions are converted.
        IndexedMesh mesh = new IndexedMesh(GetTransformation(item.GetCoordinateSystem(), GeometryHelper.ToPoint2D(item.GetMesh().Vertices[0])).Convert(item.GetMesh().Vertices), item.GetMesh().Triangles);
        SetCurrentGeometry(new MeshShape(item.GetTitle(), item.GetEpsgCode(), item.GetDescription(), target, item.GetColor(), item.GetLineThickness(), mesh));
    }

    private string GetKey(CompoundCoordinateSystem coordinateSystem)
    {
        // Transformations are cached per source system, keyed by horizontal EPSG plus the vertical
        // EPSG when one is present.
        string key = coordinateSystem.HorizontalCs.Epsg.ToString(CultureInfo.InvariantCulture);
        if (coordinateSystem.VerticalCs != null)
        {
            key += string.Format(StringResolver.ResolveString(-1973153127), coordinateSystem.VerticalCs.Epsg);
        }

        return key;
    }

    private IMeasurementSession GetTransformation(CompoundCoordinateSystem coordinateSystem, Point2D reference)
    {
        // Items without a coordinate system get a new, uncached transformation each time.
        if (coordinateSystem == null)
        {
            return coordinateSystemService.CreateTransformationBetween(null, target);
        }

        string key = GetKey(coordinateSystem);
        if (transformations.ContainsKey(key))
        {
            return transformations[key];
        }

        // With no target, the source system is adjusted to parameters around the reference point.
        // If that yields a different EPSG, a transformation to it with ellipsoidal height is
        // cached and returned without Initialize.
        if (target == null)
        {
            HorizontalCoordinateSystem horizontal = coordinateSystemService.WithParameters(coordinateSystem.HorizontalCs, reference);
            if (horizontal.Epsg != coordinateSystem.HorizontalCs.Epsg)
            {
                IMeasurementSession adjusted = coordinateSystemService.CreateTransformationBetween(coordinateSystem, CoordinateSystemFacade.WithEllipsoidalHeight(horizontal));
                transformations.Add(key, adjusted);
                return adjusted;
            }
        }

        IMeasurementSession transformation = coordinateSystemService.CreateTransformationBetween(coordinateSystem, target);
        transformations.Add(key, transformation);
        // The transformation is cached before Initialize is called, so if Initialize throws, the
        // cached entry is reused uninitialized on the next call.
        transformation.Initialize();
        return transformation;
    }

    private Vector32 ToSurfacePoint(Point2D point)
    {
        return source.GetCoordinateWithValue(point.X, point.Y);
    }
}
