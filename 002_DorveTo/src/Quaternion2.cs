/// <summary>
/// A rotation of the 3D view as a single-precision quaternion: the vector part X, Y, Z and the
/// scalar part.
/// </summary>
internal readonly struct Quaternion2
{
    private readonly float x;
    private readonly float y;
    private readonly float z;

    public Quaternion2(float x, float y, float z, float w)
    {
        this.x = x;
        this.y = y;
        this.z = z;
        Scalar = w;
    }

    /// <summary>
    /// The rotation of Euler angles in radians: about X, then Y, then Z (as
    /// QuaternionMath.FromEulerAngles); zero angles give no rotation.
    /// </summary>
    public Quaternion2(Vector34 eulerAngles)
    {
        float cx = (float)System.Math.Cos(eulerAngles.X / 2f), sx = (float)System.Math.Sin(eulerAngles.X / 2f);
        float cy = (float)System.Math.Cos(eulerAngles.Y / 2f), sy = (float)System.Math.Sin(eulerAngles.Y / 2f);
        float cz = (float)System.Math.Cos(eulerAngles.Z / 2f), sz = (float)System.Math.Sin(eulerAngles.Z / 2f);
        x = sx * cy * cz - cx * sy * sz;
        y = cx * sy * cz + sx * cy * sz;
        z = cx * cy * sz - sx * sy * cz;
        Scalar = cx * cy * cz + sx * sy * sz;
    }

    public float Scalar { get; }

    /// <summary>
    /// The opposite rotation: the conjugate over the squared length.
    /// </summary>
    public Quaternion2 Inverted()
    {
        float lengthSquared = x * x + y * y + z * z + Scalar * Scalar;
        return new Quaternion2(-x / lengthSquared, -y / lengthSquared, -z / lengthSquared, Scalar / lengthSquared);
    }

    /// <summary>
    /// The Hamilton product: the rotation b followed by a.
    /// </summary>
    public static Quaternion2 operator *(Quaternion2 a, Quaternion2 b)
    {
        return new Quaternion2(
            a.Scalar * b.x + a.x * b.Scalar + a.y * b.z - a.z * b.y,
            a.Scalar * b.y - a.x * b.z + a.y * b.Scalar + a.z * b.x,
            a.Scalar * b.z + a.x * b.y - a.y * b.x + a.z * b.Scalar,
            a.Scalar * b.Scalar - a.x * b.x - a.y * b.y - a.z * b.z);
    }

    /// <summary>
    /// Spherical interpolation at a constant angular speed, along the shorter way: 0 gives from,
    /// 1 gives to.
    /// </summary>
    public static Quaternion2 Slerp(Quaternion2 from, Quaternion2 to, float amount)
    {
        float cos = from.x * to.x + from.y * to.y + from.z * to.z + from.Scalar * to.Scalar;
        float sign = 1f;
        if (cos < 0f)
        {
            cos = -cos;
            sign = -1f;
        }
        float weightFrom, weightTo;
        if (cos > 0.9999f)
        {
            weightFrom = 1f - amount;
            weightTo = amount;
        }
        else
        {
            float angle = (float)System.Math.Acos(cos);
            float sin = (float)System.Math.Sin(angle);
            weightFrom = (float)System.Math.Sin((1f - amount) * angle) / sin;
            weightTo = (float)System.Math.Sin(amount * angle) / sin;
        }
        weightTo *= sign;
        return new Quaternion2(
            weightFrom * from.x + weightTo * to.x,
            weightFrom * from.y + weightTo * to.y,
            weightFrom * from.z + weightTo * to.z,
            weightFrom * from.Scalar + weightTo * to.Scalar);
    }

    public float GetX() => x;

    public float GetY() => y;

    public float GetZ() => z;
}
