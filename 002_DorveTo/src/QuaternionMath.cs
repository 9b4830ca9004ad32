using System;

/// <summary>
/// Rotations as quaternions for the camera and navigation code: from Euler angles (the inverse of
/// Quaternion.ToEulerAngles: the first angle about X, the second about Y, the third about Z,
/// applied in that order), from an axis and an angle, normalised, and applied to a vector.
/// </summary>
internal static class QuaternionMath
{
    public static Quaternion FromEulerAngles(Triad angles)
    {
        double halfX = angles.First.Ordinate / 2d;
        double halfY = angles.Second.Ordinate / 2d;
        double halfZ = angles.Third.Ordinate / 2d;
        Quaternion aboutX = new Quaternion(Math.Cos(halfX), Math.Sin(halfX), 0d, 0d);
        Quaternion aboutY = new Quaternion(Math.Cos(halfY), 0d, Math.Sin(halfY), 0d);
        Quaternion aboutZ = new Quaternion(Math.Cos(halfZ), 0d, 0d, Math.Sin(halfZ));
        return aboutZ * aboutY * aboutX;
    }

    public static Quaternion FromAxisAngle(Direction3D axis, Angle angle)
    {
        double half = angle.Ordinate / 2d;
        double sin = Math.Sin(half);
        return new Quaternion(Math.Cos(half), axis.X * sin, axis.Y * sin, axis.Z * sin);
    }

    public static Quaternion Normalize(Quaternion rotation)
    {
        return rotation.Normalized();
    }

    /// <summary>
    /// Turns the vector by the rotation: q·v·q⁻¹, with v as a pure quaternion.
    /// </summary>
    public static Vector33 Rotate(Quaternion rotation, Vector33 vector)
    {
        Quaternion turned = rotation * new Quaternion(0d, vector.X, vector.Y, vector.Z) * rotation.Inverse();
        return new Vector33(turned.ComponentX(), turned.ComponentY(), turned.ComponentZ());
    }
}
