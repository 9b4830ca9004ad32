/*
 * A point carrying a kind tag, a cursor, a mesh index and a hash set from outside.
 */
using System;

internal class ScaledPoint : Point2D4
{
    /// <summary>
    /// GetHashCode returns this field as is, so it is 0 until a caller sets it.
    /// </summary>
    internal int cachedHash;
    internal PointKind Kind;
    internal Cursor2 Cursor;

    /// <summary>
    /// The vertex's number in the mesh that holds it.
    /// </summary>
    internal int Index;

    public ScaledPoint()
    {
    }

    public ScaledPoint(double x, double y) : base(x, y)
    {
    }

    public ScaledPoint(double x, double y, int scale) : base(x, y, scale)
    {
        Kind = default(PointKind);
    }

    public PointKind GetKind()
    {
        return Kind;
    }

    /// <summary>
    /// Index 0 gives X, 1 gives Y and any other value throws ArgumentOutOfRangeException.
    /// </summary>
    public double this[int index]
    {
        get
        {
            if (index == 0)
            {
                return X;
            }
            if (index == 1)
            {
                return Y;
            }
            throw new ArgumentOutOfRangeException(StringResolver.ResolveString(-1973032736));
        }
    }

    public override int GetHashCode()
    {
        return cachedHash;
    }
}
