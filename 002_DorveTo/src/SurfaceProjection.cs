internal static class SurfaceProjection
{
    public static Vector32? ProjectToSurface(Measurement2? surface, Vector32 point)
    {
        // No projection when there is no surface or its bounds vector coincides with straight
        // down, within 1e-10.
        if (!surface.HasValue || VectorExtensions2.AreCoincident(surface.Value.Bounds, -Direction3D.UnitZ(), 1e-10))
        {
            return null;
        }

        Vector33 offset = GeometryHelper.Difference(point, surface.Value.Origin);
        // The ray runs horizontally, away from the origin in XY; only the hit's Z is kept, so X
        // and Y stay put. A point straight above or below the origin has no such direction and
        // takes the origin's height.
        Direction3D? direction = VectorExtensions2.TryToUnitVector(new Vector33(offset.X, offset.Y, 0d));
        if (!direction.HasValue)
        {
            return new Vector32(point.X, point.Y, surface.Value.Origin.Z);
        }
        Facet ray = new Facet(point, direction.Value);
        Measurement2 plane = surface.Value;
        Vector32? hit = plane.FindOrigin(ray);
        if (!hit.HasValue)
        {
            return null;
        }

        return new Vector32(point.X, point.Y, hit.Value.Z);
    }

    public static Vector32? ValidateSurfaceHit(Measurement2? surface, Vector32 point)
    {
        if (!surface.HasValue)
        {
            return null;
        }

        Facet ray = new Facet(point, Direction3D.UnitZ());
        Measurement2 plane = surface.Value;
        Vector32? hit = plane.FindOrigin(ray);
        if (hit.HasValue && hit.Value != surface.Value.Origin)
        {
            // A hit more than 90 degrees from the bounds vector, as seen from the origin, counts
            // as behind the surface and is dropped; a hit at the origin itself is kept.
            if (VectorExtensions2.AngularDistance(GeometryHelper.Difference(surface.Value.Origin, hit.Value), surface.Value.Bounds).ToDegrees() > 90d)
            {
                return null;
            }
        }

        return hit;
    }
}
