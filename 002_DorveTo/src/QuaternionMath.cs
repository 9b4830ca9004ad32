using System;

/// <summary>
/// Builds rotations as quaternions.
/// </summary>
internal static class QuaternionMath
{
    /// <summary>
    /// The rotation of the roll (about x), pitch (about y) and yaw (about z) angles, applied in
    /// the order roll, pitch, yaw: the inverse of Quaternion.ToEulerAngles.
    /// </summary>
    public static Quaternion FromEulerAngles(Triad angles)
    {
        double cr = Math.Cos(angles.First.Ordinate / 2), sr = Math.Sin(angles.First.Ordinate / 2);
        double cp = Math.Cos(angles.Second.Ordinate / 2), sp = Math.Sin(angles.Second.Ordinate / 2);
        double cy = Math.Cos(angles.Third.Ordinate / 2), sy = Math.Sin(angles.Third.Ordinate / 2);
        return new Quaternion(
            (cr * cp * cy) + (sr * sp * sy),
            (sr * cp * cy) - (cr * sp * sy),
            (cr * sp * cy) + (sr * cp * sy),
            (cr * cp * sy) - (sr * sp * cy));
    }
}
