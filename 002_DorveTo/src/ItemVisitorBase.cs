/*
 * Abstract visitor with one asynchronous VisitAsync overload for each of eleven item types. A
 * subclass must implement all of them, and C# picks the overload by the compile-time type of the
 * argument.
 */
using System.Threading.Tasks;

internal abstract class ItemVisitorBase
{
    public abstract Task VisitAsync(PointSymbolStyle2 item);
    public abstract Task VisitAsync(PolylineStyle2 item);
    public abstract Task VisitAsync(PolygonAnnotation item);
    public abstract Task VisitAsync(TinStyle item);
    public abstract Task VisitAsync(ContourItem item);
    public abstract Task VisitAsync(IGeometrySource item);
    public abstract Task VisitAsync(DrawingOrderItem item);
    public abstract Task VisitAsync(FileEntry item);
    public abstract Task VisitAsync(LayerSettings item);
    public abstract Task VisitAsync(ProfileMeasurement item);
    public abstract Task VisitAsync(IPositionSource item);
}
