using System;

/// <summary>
/// A 4x4 transform matrix of the 3D view, for row vectors (a point is multiplied from the left,
/// so the translation sits in the fourth row and A * B applies A first, then B).
/// </summary>
internal struct BrushValue
{
    public float M11, M12, M13, M14;
    public float M21, M22, M23, M24;
    public float M31, M32, M33, M34;
    public float M41, M42, M43, M44;

    public static BrushValue Identity => new BrushValue { M11 = 1f, M22 = 1f, M33 = 1f, M44 = 1f };

    /// <summary>
    /// The element at a row and a column, both counted from 0.
    /// </summary>
    public float this[int row, int column]
    {
        get
        {
            switch (row * 4 + column)
            {
                case 0: return M11;
                case 1: return M12;
                case 2: return M13;
                case 3: return M14;
                case 4: return M21;
                case 5: return M22;
                case 6: return M23;
                case 7: return M24;
                case 8: return M31;
                case 9: return M32;
                case 10: return M33;
                case 11: return M34;
                case 12: return M41;
                case 13: return M42;
                case 14: return M43;
                case 15: return M44;
                default: throw new IndexOutOfRangeException();
            }
        }
    }

    public static BrushValue CreateTranslation(Vector34 offset)
    {
        BrushValue result = Identity;
        result.M41 = offset.X;
        result.M42 = offset.Y;
        result.M43 = offset.Z;
        return result;
    }

    public static BrushValue CreateScale(Vector34 scale)
    {
        BrushValue result = Identity;
        result.M11 = scale.X;
        result.M22 = scale.Y;
        result.M33 = scale.Z;
        return result;
    }

    /// <summary>
    /// The rotation by an angle in radians about an axis through the origin, counter-clockwise
    /// when the axis points at the viewer.
    /// </summary>
    public static BrushValue CreateRotation(Vector34 axis, float angle)
    {
        Vector34 a = axis.Normalized();
        float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle), t = 1f - c;
        BrushValue result = Identity;
        result.M11 = t * a.X * a.X + c;
        result.M12 = t * a.X * a.Y + s * a.Z;
        result.M13 = t * a.X * a.Z - s * a.Y;
        result.M21 = t * a.X * a.Y - s * a.Z;
        result.M22 = t * a.Y * a.Y + c;
        result.M23 = t * a.Y * a.Z + s * a.X;
        result.M31 = t * a.X * a.Z + s * a.Y;
        result.M32 = t * a.Y * a.Z - s * a.X;
        result.M33 = t * a.Z * a.Z + c;
        return result;
    }

    /// <summary>
    /// The rotation that a unit quaternion describes, in the same sense as the axis rotation.
    /// </summary>
    public static BrushValue CreateRotation(Quaternion2 rotation)
    {
        float x = rotation.GetX(), y = rotation.GetY(), z = rotation.GetZ(), w = rotation.Scalar;
        BrushValue result = Identity;
        result.M11 = 1f - 2f * (y * y + z * z);
        result.M12 = 2f * (x * y + z * w);
        result.M13 = 2f * (x * z - y * w);
        result.M21 = 2f * (x * y - z * w);
        result.M22 = 1f - 2f * (x * x + z * z);
        result.M23 = 2f * (y * z + x * w);
        result.M31 = 2f * (x * z + y * w);
        result.M32 = 2f * (y * z - x * w);
        result.M33 = 1f - 2f * (x * x + y * y);
        return result;
    }

    /// <summary>
    /// The view from an eye towards a target, with the given up direction: the eye goes to the
    /// origin, looking down minus Z.
    /// </summary>
    public static BrushValue CreateLookAt(Vector34 eye, Vector34 target, Vector34 up)
    {
        Vector34 z = (eye - target).Normalized();
        Vector34 x = Vector34.Cross(up, z).Normalized();
        Vector34 y = Vector34.Cross(z, x);
        return new BrushValue
        {
            M11 = x.X, M12 = y.X, M13 = z.X,
            M21 = x.Y, M22 = y.Y, M23 = z.Y,
            M31 = x.Z, M32 = y.Z, M33 = z.Z,
            M41 = -Vector34.Dot(x, eye), M42 = -Vector34.Dot(y, eye), M43 = -Vector34.Dot(z, eye), M44 = 1f
        };
    }

    /// <summary>
    /// The perspective projection with a vertical field of view (radians), a width-to-height
    /// ratio and the near and far planes.
    /// </summary>
    public static BrushValue CreatePerspective(float fieldOfView, float aspect, float near, float far)
    {
        float yScale = 1f / (float)Math.Tan(fieldOfView / 2f);
        return new BrushValue
        {
            M11 = yScale / aspect,
            M22 = yScale,
            M33 = (far + near) / (near - far),
            M34 = -1f,
            M43 = 2f * far * near / (near - far)
        };
    }

    /// <summary>
    /// The rotation of the upper 3x3 part as a quaternion, the inverse of CreateRotation; with
    /// normalizeRows the three rows are scaled to unit length first, so a scale is dropped.
    /// </summary>
    public Quaternion2 ToQuaternion(bool normalizeRows)
    {
        Vector34 row1 = new Vector34(M11, M12, M13);
        Vector34 row2 = new Vector34(M21, M22, M23);
        Vector34 row3 = new Vector34(M31, M32, M33);
        if (normalizeRows)
        {
            row1 = row1.Normalized();
            row2 = row2.Normalized();
            row3 = row3.Normalized();
        }
        float m11 = row1.X, m12 = row1.Y, m13 = row1.Z;
        float m21 = row2.X, m22 = row2.Y, m23 = row2.Z;
        float m31 = row3.X, m32 = row3.Y, m33 = row3.Z;
        float trace = m11 + m22 + m33;
        if (trace > 0f)
        {
            float s = (float)Math.Sqrt(trace + 1f) * 2f;
            return new Quaternion2((m23 - m32) / s, (m31 - m13) / s, (m12 - m21) / s, s / 4f);
        }
        if (m11 > m22 && m11 > m33)
        {
            float s = (float)Math.Sqrt(1f + m11 - m22 - m33) * 2f;
            return new Quaternion2(s / 4f, (m12 + m21) / s, (m31 + m13) / s, (m23 - m32) / s);
        }
        if (m22 > m33)
        {
            float s = (float)Math.Sqrt(1f + m22 - m11 - m33) * 2f;
            return new Quaternion2((m12 + m21) / s, s / 4f, (m23 + m32) / s, (m31 - m13) / s);
        }
        float t = (float)Math.Sqrt(1f + m33 - m11 - m22) * 2f;
        return new Quaternion2((m31 + m13) / t, (m23 + m32) / t, t / 4f, (m12 - m21) / t);
    }

    public static BrushValue operator *(BrushValue a, BrushValue b)
    {
        BrushValue r = new BrushValue();
        r.M11 = a.M11 * b.M11 + a.M12 * b.M21 + a.M13 * b.M31 + a.M14 * b.M41;
        r.M12 = a.M11 * b.M12 + a.M12 * b.M22 + a.M13 * b.M32 + a.M14 * b.M42;
        r.M13 = a.M11 * b.M13 + a.M12 * b.M23 + a.M13 * b.M33 + a.M14 * b.M43;
        r.M14 = a.M11 * b.M14 + a.M12 * b.M24 + a.M13 * b.M34 + a.M14 * b.M44;
        r.M21 = a.M21 * b.M11 + a.M22 * b.M21 + a.M23 * b.M31 + a.M24 * b.M41;
        r.M22 = a.M21 * b.M12 + a.M22 * b.M22 + a.M23 * b.M32 + a.M24 * b.M42;
        r.M23 = a.M21 * b.M13 + a.M22 * b.M23 + a.M23 * b.M33 + a.M24 * b.M43;
        r.M24 = a.M21 * b.M14 + a.M22 * b.M24 + a.M23 * b.M34 + a.M24 * b.M44;
        r.M31 = a.M31 * b.M11 + a.M32 * b.M21 + a.M33 * b.M31 + a.M34 * b.M41;
        r.M32 = a.M31 * b.M12 + a.M32 * b.M22 + a.M33 * b.M32 + a.M34 * b.M42;
        r.M33 = a.M31 * b.M13 + a.M32 * b.M23 + a.M33 * b.M33 + a.M34 * b.M43;
        r.M34 = a.M31 * b.M14 + a.M32 * b.M24 + a.M33 * b.M34 + a.M34 * b.M44;
        r.M41 = a.M41 * b.M11 + a.M42 * b.M21 + a.M43 * b.M31 + a.M44 * b.M41;
        r.M42 = a.M41 * b.M12 + a.M42 * b.M22 + a.M43 * b.M32 + a.M44 * b.M42;
        r.M43 = a.M41 * b.M13 + a.M42 * b.M23 + a.M43 * b.M33 + a.M44 * b.M43;
        r.M44 = a.M41 * b.M14 + a.M42 * b.M24 + a.M43 * b.M34 + a.M44 * b.M44;
        return r;
    }
}
