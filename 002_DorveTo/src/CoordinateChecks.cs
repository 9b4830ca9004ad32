/// <summary>
/// Extension and helper checks that a rectangle's X edges lie within -180..180, its Y edges within
/// -90..90, and its width and height are at most 5; all ranges are inclusive, and the size check
/// has no lower bound.
/// </summary>
internal static class CoordinateChecks
{
    public static bool IsWithinBounds(this Rectangle2 bounds)
    {
        return IsValidLongitude(bounds.GetMinX()) && IsValidLongitude(bounds.GetMaxX()) && IsValidLatitude(bounds.GetMinY()) && IsValidLatitude(bounds.GetMaxY()) && IsWithinThreshold(bounds.GetWidth()) && IsWithinThreshold(bounds.GetHeight());
    }

    public static bool IsValidLatitude(double value)
    {
        return value >= -90.0 && value <= 90.0;
    }

    public static bool IsValidLongitude(double value)
    {
        return value >= -180.0 && value <= 180.0;
    }

    public static bool IsWithinThreshold(double value)
    {
        return value <= 5.0;
    }
}
