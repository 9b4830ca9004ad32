/// <summary>
/// Visits the features that importers read, one method for each kind of feature.
/// </summary>
internal abstract class IFeatureVisitor
{
    public abstract void VisitPoint(PointItem item);

    public abstract void VisitPointFeature(PointFeature item);

    public abstract void VisitPolyline(PolygonShape item);

    public abstract void VisitPolyline3D(Polyline3DFeature item);

    public abstract void VisitRing(StyledFeature item);

    public abstract void VisitMesh(MeshShape item);
}
