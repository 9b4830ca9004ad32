using System;

/// <summary>
/// A row of doubles, X, Y and Z with a fourth W, read and written by field or by column index
/// (0 to 3).
/// </summary>
internal struct Coordinate3D : IEquatable<Coordinate3D>
{
    public double X;
    public double Y;
    public double Z;
    public double W;

    public static readonly Coordinate3D Zero = new Coordinate3D(0d, 0d, 0d);

    public Coordinate3D(double x, double y, double z)
    {
        X = x;
        Y = y;
        Z = z;
        W = 0d;
    }

    public double this[int index]
    {
        get
        {
            switch (index)
            {
                case 0: return X;
                case 1: return Y;
                case 2: return Z;
                case 3: return W;
                default: throw new ArgumentOutOfRangeException(nameof(index));
            }
        }
        set
        {
            switch (index)
            {
                case 0: X = value; break;
                case 1: Y = value; break;
                case 2: Z = value; break;
                case 3: W = value; break;
                default: throw new ArgumentOutOfRangeException(nameof(index));
            }
        }
    }

    public static bool operator ==(Coordinate3D a, Coordinate3D b) => a.Equals(b);

    public static bool operator !=(Coordinate3D a, Coordinate3D b) => !a.Equals(b);

    public bool Equals(Coordinate3D other) => X == other.X && Y == other.Y && Z == other.Z && W == other.W;

    public override bool Equals(object obj) => obj is Coordinate3D other && Equals(other);

    public override int GetHashCode() => HashCombiner.Combine(X, Y, Z, W);
}
