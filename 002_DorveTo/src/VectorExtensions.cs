/// <summary>
/// Converts between the program's vector, point and rotation types. Every three-component
/// conversion swaps Y and Z, so (1, 2, 3) becomes (1, 3, 2), and converting back gives (1, 2, 3)
/// again. Conversions to float narrow each component. Two-dimensional conversions copy X and Y
/// unchanged, and ToLocatedPoint builds a Measurement2 from a feature's location and direction,
/// each passed through the swapping conversions.
/// </summary>
internal static class VectorExtensions
{
    public static Vector32 ToDoubleVector(this Vector34 vector)
    {
        return new Vector32(vector.X, vector.Z, vector.Y);
    }

    public static Vector32 ToDoubleVector(this Coordinate3D coordinate)
    {
        return new Vector32(coordinate.X, coordinate.Z, coordinate.Y);
    }

    public static Vector33 ToSingleVector(this Vector34 vector)
    {
        return new Vector33(vector.X, vector.Z, vector.Y);
    }

    public static Vector34 ToFloatVector(this Direction3D direction)
    {
        return new Vector34((float)direction.X, (float)direction.Z, (float)direction.Y);
    }

    public static Vector34 ToFloatVector(this Vector32 vector)
    {
        return new Vector34((float)vector.X, (float)vector.Z, (float)vector.Y);
    }

    public static Vector34 ToFloatVector(this Vector33 vector)
    {
        return new Vector34((float)vector.X, (float)vector.Z, (float)vector.Y);
    }

    public static Quaternion ToDoublePlane(this Quaternion2 rotation)
    {
        // This method passes Scalar first and negates Z, while ToFloatPlane passes W last and
        // negates Y. A change to either method should be checked against the other.
        return new Quaternion(rotation.Scalar, rotation.GetX(), -rotation.GetZ(), rotation.GetY());
    }

    public static Quaternion2 ToFloatPlane(this Quaternion rotation)
    {
        return new Quaternion2(
            (float)rotation.ComponentX(),
            (float)rotation.ComponentZ(),
            (float)-rotation.ComponentY(),
            (float)rotation.ComponentW());
    }

    public static Point22 ToFloatPoint2D(this IScaleProvider scale)
    {
        return new Point22((float)scale.GetScaleX(), (float)scale.GetScaleY());
    }

    public static Point22 ToFloatPoint2D(this Point2D point)
    {
        return new Point22((float)point.X, (float)point.Y);
    }

    public static Point2D ToDoublePoint2D(this Point22 point)
    {
        return new Point2D(point.X, point.Y);
    }

    public static Measurement2 ToLocatedPoint(this LocatedFeature feature)
    {
        return new Measurement2(feature.GetLocation().ToDoubleVector(), (IPoint3D)feature.GetDirection().ToSingleVector());
    }
}
