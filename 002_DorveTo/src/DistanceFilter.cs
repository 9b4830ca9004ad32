/*
 * Hit test for an element: it finds the point of the element's presenter nearest to a query point,
 * and returns that point only when the converted distance is within the element's tolerance, which
 * is scaled by the current view when the element's context asks for it.
 */
using System;

/// <summary>
/// Resolves the nearest point of an element when it lies within the element's tolerance.
/// </summary>
internal sealed class DistanceFilter : IValueResolver
{
    private readonly IValueConverter2 converter;
    private readonly IMapController mapController;

    public DistanceFilter(IValueConverter2 converter, IMapController mapController)
    {
        this.converter = converter;
        this.mapController = mapController;
    }

    Point2D? IValueResolver.Resolve(IVisibleElement element, Point2D point)
    {
        var adapter = (VisibilityAdapter)element;
        var (nearest, distance) = GeometryExtensions4.FindNearestPoint(adapter.GetPresenter(), point);
        distance = converter.ToFloatY(distance);
        double tolerance = adapter.GetContext().GetY();
        // When scaling applies, tolerance becomes tolerance × view scale. For example, a tolerance
        // of 5 with 2 units per pixel gives 10.
        if (adapter.GetContext().IsSizeScaled)
        {
            IPoint focus = mapController.GetViewpoint();
            var color = focus as Color2;
            double scale;
            // A Color2 viewpoint supplies units per pixel, and any other viewpoint supplies the Z
            // of its position.
            if (color != null)
            {
                scale = color.GetUnitsPerPixel();
            }
            else
            {
                scale = focus.GetPosition().Location.Z;
            }
            tolerance *= scale;
        }
        // The test is inclusive, so a distance equal to the tolerance still hits, while a null
        // result means no hit.
        if (distance <= tolerance)
        {
            return nearest;
        }
        return null;
    }
}
