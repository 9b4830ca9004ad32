using System;

/// <summary>
///     二阶方阵
/// </summary>
internal struct Matrix2x2 : IEquatable<Matrix2x2>
{
    public Vector22 x;
    public Vector22 y;

    public Matrix2x2( Vector22 x, Vector22 y )
    {
        this.x = x;
        this.y = y;
    }

    public Matrix2x2( double xx, double xy, double yx, double yy )
    {
        this.x = new Vector22( xx, xy );
        this.y = new Vector22( yx, yy );
    }

    public static readonly Matrix2x2 Identity = new Matrix2x2( Vector22.UnitX, Vector22.UnitY );

    public static readonly Matrix2x2 Zero = new Matrix2x2( Vector22.Zero, Vector22.Zero );

    /// <summary>
    /// Example: rows (1, 2) and (3, 4) give 1*4 - 2*3 = -2.
    /// </summary>
    public double Determinant() => this.x.X * this.y.Y - this.x.Y * this.y.X;

    /// <summary>
    /// Columns cross the row fields: the first column is (x.X, y.X).
    /// </summary>
    public Vector22 FirstColumn()
    {
        return new Vector22( this.x.X, this.y.X );
    }

    public void SetFirstColumn( Vector22 value )
    {
        this.x.X = value.X;
        this.y.X = value.Y;
    }

    public Vector22 SecondColumn()
    {
        return new Vector22( this.x.Y, this.y.Y );
    }

    public void SetSecondColumn( Vector22 value )
    {
        this.x.Y = value.X;
        this.y.Y = value.Y;
    }

    public double GetM11()
    {
        return this.x.X;
    }

    public void SetM11( double value )
    {
        this.x.X = value;
    }

    public double GetM12()
    {
        return this.x.Y;
    }

    public void SetM12( double value )
    {
        this.x.Y = value;
    }

    //  x_x x_y
    //  y_x y_y
    public double GetM21()
    {
        return this.y.X;
    }

    public void SetM21( double value )
    {
        this.y.X = value;
    }

    public double GetM22()
    {
        return this.y.Y;
    }

    public void SetM22( double value )
    {
        this.y.Y = value;
    }

    public Vector22 Diagonal()
    {
        return new Vector22( this.x.X, this.y.Y );
    }

    public void SetDiagonal( Vector22 value )
    {
        this.x.X = value.X;
        this.y.Y = value.Y;
    }

    public double Trace()
    {
        return this.x.X + this.y.Y;
    }

    /// <summary>
    /// i picks the row and j the entry in it; only i is checked here, j goes to the row vector's
    /// indexer.
    /// </summary>
    public double this[ int i, int j ]
    {
        get
        {
            if ( i == 0 ) return this.x[ j ];
            else if ( i == 1 ) return this.y[ j ];
            else throw new IndexOutOfRangeException( "Index was outside the bounds of the array. (" + i + ", " + j + ") for 2x2" );
        }
        set
        {
            if ( i == 0 ) this.x[ j ] = value;
            else if ( i == 1 ) this.y[ j ] = value;
            else throw new IndexOutOfRangeException( "Index was outside the bounds of the array. (" + i + ", " + j + ") for 2x2" );
        }
    }

    /// <summary>
    /// Replaces this value in place; on a copy held elsewhere the original is not changed.
    /// </summary>
    public void Transpose()
    {
        this = Matrix2x2.Transpose( this );
    }

    public void Invert()
    {
        this = Matrix2x2.Invert( this );
    }

    /// <summary>
    /// Fills cos, sin in the first row and -sin, cos in the second; multiplying a row vector on the
    /// left by this turns it counterclockwise by angle radians.
    /// </summary>
    public static void Rotation( double angle, out Matrix2x2 result )
    {
        double cos = Math.Cos( angle );
        double sin = Math.Sin( angle );

        result.x.X = cos;
        result.x.Y = sin;
        result.y.X = -sin;
        result.y.Y = cos;
    }

    public static Matrix2x2 Rotation( double angle )
    {
        Matrix2x2 result;
        Rotation( angle, out result );
        return result;
    }

    /// <summary>
    /// Uniform scale: both diagonal entries get scale and the off-diagonals zero.
    /// </summary>
    public static void Scale( double scale, out Matrix2x2 result )
    {
        result.x.X = scale;
        result.x.Y = 0;
        result.y.X = 0;
        result.y.Y = scale;
    }

    public static Matrix2x2 Scale( double scale )
    {
        Matrix2x2 result;
        Scale( scale, out result );
        return result;
    }

    public static void Scale( Vector22 scale, out Matrix2x2 result )
    {
        result.x.X = scale.X;
        result.x.Y = 0;
        result.y.X = 0;
        result.y.Y = scale.Y;
    }

    public static Matrix2x2 Scale( Vector22 scale )
    {
        Matrix2x2 result;
        Scale( scale, out result );
        return result;
    }

    public static void Scale( double x, double y, out Matrix2x2 result )
    {
        result.x.X = x;
        result.x.Y = 0;
        result.y.X = 0;
        result.y.Y = y;
    }

    public static Matrix2x2 Scale( double x, double y )
    {
        Matrix2x2 result;
        Scale( x, y, out result );
        return result;
    }

    /// <summary>
    /// Multiplies every entry by the scalar.
    /// </summary>
    public static void Multiply( ref Matrix2x2 left, double right, out Matrix2x2 result )
    {
        result.x.X = left.x.X * right;
        result.x.Y = left.x.Y * right;
        result.y.X = left.y.X * right;
        result.y.Y = left.y.Y * right;
    }

    public static Matrix2x2 Multiply( Matrix2x2 left, double right )
    {
        Matrix2x2 result;
        Multiply( ref left, right, out result );
        return result;
    }

    /// <summary>
    /// All inputs are copied to locals before writing, so result may alias left or right when
    /// passed by ref.
    /// </summary>
    public static void Multiply( ref Matrix2x2 left, ref Matrix2x2 right, out Matrix2x2 result )
    {
        double lx = left.x.X;
        double ly = left.x.Y;
        double fx = left.y.X;
        double fy = left.y.Y;

        double rx = right.x.X;
        double ry = right.x.Y;
        double sx = right.y.X;
        double sy = right.y.Y;

        // Row times column: entry (0,0) = row x of left dot column 0 of right.
        result.x.X = lx * rx + ly * sx;
        result.x.Y = lx * ry + ly * sy;
        result.y.X = fx * rx + fy * sx;
        result.y.Y = fx * ry + fy * sy;
    }

    public static Matrix2x2 Multiply( Matrix2x2 left, Matrix2x2 right )
    {
        Matrix2x2 result;
        Multiply( ref left, ref right, out result );
        return result;
    }

    /// <summary>
    /// Left-multiplies the two rows of an affine matrix; the third column (Z) is transformed like
    /// the others, so translation is changed too.
    /// </summary>
    public static void Multiply( ref Matrix2x2 left, ref AffineMatrix right, out AffineMatrix result )
    {
        double lx = left.x.X;
        double ly = left.x.Y;
        double fx = left.y.X;
        double fy = left.y.Y;

        double rx = right.x.X;
        double ry = right.x.Y;
        double rz = right.x.Z;

        double sx = right.y.X;
        double sy = right.y.Y;
        double sz = right.y.Z;

        result.x.X = lx * rx + ly * sx;
        result.x.Y = lx * ry + ly * sy;
        result.x.Z = lx * rz + ly * sz;

        result.y.X = fx * rx + fy * sx;
        result.y.Y = fx * ry + fy * sy;
        result.y.Z = fx * rz + fy * sz;
    }

    public static AffineMatrix Multiply( Matrix2x2 left, AffineMatrix right )
    {
        AffineMatrix result;
        Multiply( ref left, ref right, out result );
        return result;
    }

    /// <summary>
    /// Same row mixing across all four columns of a 2x4 matrix.
    /// </summary>
    public static void Multiply( ref Matrix2x2 left, ref Matrix2x4 right, out Matrix2x4 result )
    {
        double lx = left.x.X;
        double ly = left.x.Y;
        double fx = left.y.X;
        double fy = left.y.Y;

        double rx = right.X.X;
        double ry = right.X.Y;
        double rz = right.X.Z;
        double rw = right.X.W;

        double sx = right.Y.X;
        double sy = right.Y.Y;
        double sz = right.Y.Z;
        double sw = right.Y.W;

        result.X.X = lx * rx + ly * sx;
        result.X.Y = lx * ry + ly * sy;
        result.X.Z = lx * rz + ly * sz;
        result.X.W = lx * rw + ly * sw;

        result.Y.X = fx * rx + fy * sx;
        result.Y.Y = fx * ry + fy * sy;
        result.Y.Z = fx * rz + fy * sz;
        result.Y.W = fx * rw + fy * sw;
    }

    public static Matrix2x4 Multiply( Matrix2x2 left, Matrix2x4 right )
    {
        Matrix2x4 result;
        Multiply( ref left, ref right, out result );
        return result;
    }

    public static void Add( ref Matrix2x2 left, ref Matrix2x2 right, out Matrix2x2 result )
    {
        result.x.X = left.x.X + right.x.X;
        result.x.Y = left.x.Y + right.x.Y;
        result.y.X = left.y.X + right.y.X;
        result.y.Y = left.y.Y + right.y.Y;
    }

    public static Matrix2x2 Add( Matrix2x2 left, Matrix2x2 right )
    {
        Matrix2x2 result;
        Add( ref left, ref right, out result );
        return result;
    }

    public static void Subtract( ref Matrix2x2 left, ref Matrix2x2 right, out Matrix2x2 result )
    {
        result.x.X = left.x.X - right.x.X;
        result.x.Y = left.x.Y - right.x.Y;
        result.y.X = left.y.X - right.y.X;
        result.y.Y = left.y.Y - right.y.Y;
    }

    public static Matrix2x2 Subtract( Matrix2x2 left, Matrix2x2 right )
    {
        Matrix2x2 result;
        Subtract( ref left, ref right, out result );
        return result;
    }

    /// <summary>
    /// Only an exact zero determinant is rejected; near-singular matrices invert to very large
    /// entries.
    /// </summary>
    public static void Invert( ref Matrix2x2 matrix, out Matrix2x2 result )
    {
        double det = matrix.Determinant();
        if ( det == 0.0 ) throw new InvalidOperationException( "Matrix is singular and cannot be inverted." );

        // Example: rows (1, 2) and (3, 4), det -2, invert to (-2, 1) and (1.5, -0.5).
        double invdet = 1 / det;

        result.x.X = matrix.y.Y * invdet;
        result.x.Y = -matrix.x.Y * invdet;
        result.y.X = -matrix.y.X * invdet;
        result.y.Y = matrix.x.X * invdet;
    }

    public static Matrix2x2 Invert( Matrix2x2 matrix )
    {
        Matrix2x2 result;
        Invert( ref matrix, out result );
        return result;
    }

    public static void Transpose( ref Matrix2x2 matrix, out Matrix2x2 result )
    {
        // The off-diagonals are read from matrix before any write, so result and matrix may be the
        // same storage.
        result.x.X = matrix.x.X;
        result.x.Y = matrix.y.X;
        result.y.X = matrix.x.Y;
        result.y.Y = matrix.y.Y;
    }

    public static Matrix2x2 Transpose( Matrix2x2 matrix )
    {
        Matrix2x2 result;
        Transpose( ref matrix, out result );
        return result;
    }

    /// <summary>
    /// Scalar multiplication commutes, so both operand orders share one path.
    /// </summary>
    public static Matrix2x2 operator *( double left, Matrix2x2 right )
    {
        var lCopy = right;
        double rCopy = left;
        return Multiply( lCopy, rCopy );
    }

    public static Matrix2x2 operator *( Matrix2x2 left, double right )
    {
        var lCopy = left;
        double rCopy = right;
        return Multiply( lCopy, rCopy );
    }

    public static Matrix2x2 operator *( Matrix2x2 left, Matrix2x2 right )
    {
        var lCopy = left;
        var rCopy = right;
        return Multiply( lCopy, rCopy );
    }

    public static AffineMatrix operator *( Matrix2x2 left, AffineMatrix right )
    {
        var lCopy = left;
        var rCopy = right;
        return Multiply( lCopy, rCopy );
    }

    public static Matrix2x4 operator *( Matrix2x2 left, Matrix2x4 right )
    {
        var lCopy = left;
        var rCopy = right;
        return Multiply( lCopy, rCopy );
    }

    public static Matrix2x2 operator +( Matrix2x2 left, Matrix2x2 right )
    {
        var lCopy = left;
        var rCopy = right;
        return Add( lCopy, rCopy );
    }

    public static Matrix2x2 operator -( Matrix2x2 left, Matrix2x2 right )
    {
        var lCopy = left;
        var rCopy = right;
        return Subtract( lCopy, rCopy );
    }

    public static bool operator ==( Matrix2x2 left, Matrix2x2 right )
    {
        return left.Equals( right );
    }

    public static bool operator !=( Matrix2x2 left, Matrix2x2 right )
    {
        return !left.Equals( right );
    }

    public override string ToString()
    {
        return String.Format( "x:{0}, y:{1}", this.x, this.y );
    }

    /// <summary>
    /// Multiplying by 397 before the xor makes swapping the rows usually change the hash.
    /// </summary>
    public override int GetHashCode()
    {
        return this.x.GetHashCode() * 397 ^ this.y.GetHashCode();
    }

    public override bool Equals( object obj )
    {
        if ( !( obj is Matrix2x2 ) ) return false;

        return this.Equals( (Matrix2x2)obj );
    }

    /// <summary>
    /// Exact equality of components; no tolerance is applied.
    /// </summary>
    public bool Equals( Matrix2x2 other )
    {
        if ( this.x == other.x )
            return this.y == other.y;
        return false;
    }
}
