/*
 * Stores four 2D points as the rows of a 4×2 matrix of doubles. It offers component access,
 * indexing, rotation and scale builders, element-wise addition and subtraction, scalar
 * multiplication, right-multiplication by Matrix2x2, AffineMatrix and Matrix2x4 values, a
 * transpose into Matrix2x4, and value equality. Most operations come in pairs: a ref/out static
 * method does the arithmetic, and a by-value wrapper passes its copies to it by ref; the operators
 * call the wrappers. The rotation and scale builders fill only the top 2×2 block and zero Point2
 * and Point3.
 */
using System;

/// <summary>
/// As a struct, each assignment or by-value argument copies all four points, and the setters change
/// only the instance they run on; called on Zero, a static readonly field, they act on a temporary
/// copy, so Zero keeps its zeros.
/// </summary>
internal struct Matrix2x22 : IEquatable<Matrix2x22>
{
    /// <summary>
    /// In every product below a point is one row, with X in the first column and Y in the second.
    /// </summary>
    public Vector22 Point0;
    public Vector22 Point1;
    public Vector22 Point2;
    public Vector22 Point3;
    public static readonly Matrix2x22 Zero = new Matrix2x22(Vector22.Zero, Vector22.Zero, Vector22.Zero, Vector22.Zero);

    public Matrix2x22(Vector22 point0, Vector22 point1, Vector22 point2, Vector22 point3)
    {
        Point0 = point0;
        Point1 = point1;
        Point2 = point2;
        Point3 = point3;
    }

    public Matrix2x22(double x0, double y0, double x1, double y1, double x2, double y2, double x3, double y3)
    {
        Point0 = new Vector22(x0, y0);
        Point1 = new Vector22(x1, y1);
        Point2 = new Vector22(x2, y2);
        Point3 = new Vector22(x3, y3);
    }

    /// <summary>
    /// Gathers the first column top to bottom: Point0.X goes to the Quad's X, Point1.X to Y,
    /// Point2.X to Z and Point3.X to W; SetXs reverses this mapping, and GetYs and SetYs do the
    /// same for the second column.
    /// </summary>
    public Quad GetXs()
    {
        return new Quad(Point0.X, Point1.X, Point2.X, Point3.X);
    }

    public void SetXs(Quad xs)
    {
        Point0.X = xs.X;
        Point1.X = xs.Y;
        Point2.X = xs.Z;
        Point3.X = xs.W;
    }

    public Quad GetYs()
    {
        return new Quad(Point0.Y, Point1.Y, Point2.Y, Point3.Y);
    }

    public void SetYs(Quad ys)
    {
        Point0.Y = ys.X;
        Point1.Y = ys.Y;
        Point2.Y = ys.Z;
        Point3.Y = ys.W;
    }

    /// <summary>
    /// Each accessor reads or writes one component of one point and leaves the other seven
    /// untouched.
    /// </summary>
    public double GetPoint0X()
    {
        return Point0.X;
    }

    public void SetPoint0X(double value)
    {
        Point0.X = value;
    }

    public double GetPoint0Y()
    {
        return Point0.Y;
    }

    public void SetPoint0Y(double value)
    {
        Point0.Y = value;
    }

    public double GetPoint1X()
    {
        return Point1.X;
    }

    public void SetPoint1X(double value)
    {
        Point1.X = value;
    }

    public double GetPoint1Y()
    {
        return Point1.Y;
    }

    public void SetPoint1Y(double value)
    {
        Point1.Y = value;
    }

    public double GetPoint2X()
    {
        return Point2.X;
    }

    public void SetPoint2X(double value)
    {
        Point2.X = value;
    }

    public double GetPoint2Y()
    {
        return Point2.Y;
    }

    public void SetPoint2Y(double value)
    {
        Point2.Y = value;
    }

    public double GetPoint3X()
    {
        return Point3.X;
    }

    public void SetPoint3X(double value)
    {
        Point3.X = value;
    }

    public double GetPoint3Y()
    {
        return Point3.Y;
    }

    public void SetPoint3Y(double value)
    {
        Point3.Y = value;
    }

    /// <summary>
    /// Main diagonal of the top 2×2 block, elements (0,0) and (1,1); Point2 and Point3 play no
    /// part, so points (1,2), (3,4), … give (1,4).
    /// </summary>
    public Vector22 GetFirstDiagonal()
    {
        return new Vector22(Point0.X, Point1.Y);
    }

    public void SetFirstDiagonal(Vector22 diagonal)
    {
        Point0.X = diagonal.X;
        Point1.Y = diagonal.Y;
    }

    /// <summary>
    /// Trace of the top 2×2 block: Point0 (1,2) and Point1 (3,4) give 1 + 4 = 5.
    /// </summary>
    public double GetDiagonalSum()
    {
        return Point0.X + Point1.Y;
    }

    /// <summary>
    /// Row picks the point (0 to 3) and column is handed to that point's own indexer, so column
    /// values are handled by Vector22. Any other row throws IndexOutOfRangeException, whose message
    /// joins resolved strings with the row and column values.
    /// </summary>
    public double this[int row, int column]
    {
        get
        {
            if (row == 0)
                return Point0[column];
            if (row == 1)
                return Point1[column];
            if (row == 2)
                return Point2[column];
            if (row == 3)
                return Point3[column];
            throw new IndexOutOfRangeException(StringResolver.ResolveString(-1973078792) + row +
                                               StringResolver.ResolveString(-1973322092) + column +
                                               StringResolver.ResolveString(-1973322067));
        }

        set
        {
            if (row == 0)
            {
                Point0[column] = value;
                return;
            }

            if (row == 1)
            {
                Point1[column] = value;
                return;
            }

            if (row == 2)
            {
                Point2[column] = value;
                return;
            }

            if (row == 3)
            {
                Point3[column] = value;
                return;
            }

            throw new IndexOutOfRangeException(StringResolver.ResolveString(-1973078868) + row +
                                               StringResolver.ResolveString(-1973322092) + column +
                                               StringResolver.ResolveString(-1973322067));
        }
    }

    /// <summary>
    /// Angle is in radians, as Math.Cos and Math.Sin expect. With Point0 = (cos, sin) and Point1 =
    /// (−sin, cos), a row vector (x, y) multiplied on the left becomes (x·cos − y·sin, x·sin +
    /// y·cos). For π/2, Point1 is (−1, 0) and Point0 is about (0, 1), because cos returns a tiny
    /// non-zero value there rather than exact 0.
    /// </summary>
    public static void CreateRotation(double angle, out Matrix2x22 result)
    {
        double cos = Math.Cos(angle);
        double sin = Math.Sin(angle);
        result.Point0.X = cos;
        result.Point0.Y = sin;
        result.Point1.X = -sin;
        result.Point1.Y = cos;
        // Point2 and Point3 are zeroed explicitly, since every component of the out struct must be
        // written before returning.
        result.Point2.X = 0d;
        result.Point2.Y = 0d;
        result.Point3.X = 0d;
        result.Point3.Y = 0d;
    }

    public static Matrix2x22 CreateRotation(double angle)
    {
        Matrix2x22 result;
        CreateRotation(angle, out result);
        return result;
    }

    /// <summary>
    /// Uniform scale: a factor of 2 gives Point0 (2,0) and Point1 (0,2), with Point2 and Point3
    /// zero.
    /// </summary>
    public static void CreateScale(double scale, out Matrix2x22 result)
    {
        result.Point0.X = scale;
        result.Point0.Y = 0d;
        result.Point1.X = 0d;
        result.Point1.Y = scale;
        result.Point2.X = 0d;
        result.Point2.Y = 0d;
        result.Point3.X = 0d;
        result.Point3.Y = 0d;
    }

    public static Matrix2x22 CreateScale(double scale)
    {
        Matrix2x22 result;
        CreateScale(scale, out result);
        return result;
    }

    public static void CreateScale(Vector22 scale, out Matrix2x22 result)
    {
        result.Point0.X = scale.X;
        result.Point0.Y = 0d;
        result.Point1.X = 0d;
        result.Point1.Y = scale.Y;
        result.Point2.X = 0d;
        result.Point2.Y = 0d;
        result.Point3.X = 0d;
        result.Point3.Y = 0d;
    }

    public static Matrix2x22 CreateScale(Vector22 scale)
    {
        Matrix2x22 result;
        CreateScale(scale, out result);
        return result;
    }

    /// <summary>
    /// Per-axis scale from two doubles: CreateScale(2, 3) gives Point0 (2,0) and Point1 (0,3).
    /// </summary>
    public static void CreateScale(double scaleX, double scaleY, out Matrix2x22 result)
    {
        result.Point0.X = scaleX;
        result.Point0.Y = 0d;
        result.Point1.X = 0d;
        result.Point1.Y = scaleY;
        result.Point2.X = 0d;
        result.Point2.Y = 0d;
        result.Point3.X = 0d;
        result.Point3.Y = 0d;
    }

    public static Matrix2x22 CreateScale(double scaleX, double scaleY)
    {
        Matrix2x22 result;
        CreateScale(scaleX, scaleY, out result);
        return result;
    }

    /// <summary>
    /// Multiplies all eight components by the scalar. Each component is read just before its own
    /// slot is written, so one variable may be passed as both matrix and result.
    /// </summary>
    public static void Multiply(ref Matrix2x22 matrix, double scale, out Matrix2x22 result)
    {
        result.Point0.X = matrix.Point0.X * scale;
        result.Point0.Y = matrix.Point0.Y * scale;
        result.Point1.X = matrix.Point1.X * scale;
        result.Point1.Y = matrix.Point1.Y * scale;
        result.Point2.X = matrix.Point2.X * scale;
        result.Point2.Y = matrix.Point2.Y * scale;
        result.Point3.X = matrix.Point3.X * scale;
        result.Point3.Y = matrix.Point3.Y * scale;
    }

    public static Matrix2x22 Multiply(Matrix2x22 matrix, double scale)
    {
        Matrix2x22 result;
        Multiply(ref matrix, scale, out result);
        return result;
    }

    /// <summary>
    /// Result row i is Pi.X·other.Row0 + Pi.Y·other.Row1. For Point0 (1,2) and other rows (5,6) and
    /// (7,8), result Point0 is (1·5+2·7, 1·6+2·8) = (19, 22). All inputs are copied to locals
    /// before any write, so matrix and result may be the same variable without skewing later sums.
    /// </summary>
    public static void Multiply(ref Matrix2x22 matrix, ref Matrix2x2 other, out Matrix2x22 result)
    {
        double m0x = matrix.Point0.X;
        double m0y = matrix.Point0.Y;
        double m1x = matrix.Point1.X;
        double m1y = matrix.Point1.Y;
        double m2x = matrix.Point2.X;
        double m2y = matrix.Point2.Y;
        double m3x = matrix.Point3.X;
        double m3y = matrix.Point3.Y;
        double o00 = other.Row0.X;
        double o01 = other.Row0.Y;
        double o10 = other.Row1.X;
        double o11 = other.Row1.Y;
        result.Point0.X = m0x * o00 + m0y * o10;
        result.Point0.Y = m0x * o01 + m0y * o11;
        result.Point1.X = m1x * o00 + m1y * o10;
        result.Point1.Y = m1x * o01 + m1y * o11;
        result.Point2.X = m2x * o00 + m2y * o10;
        result.Point2.Y = m2x * o01 + m2y * o11;
        result.Point3.X = m3x * o00 + m3y * o10;
        result.Point3.Y = m3x * o01 + m3y * o11;
    }

    public static Matrix2x22 Multiply(Matrix2x22 matrix, Matrix2x2 other)
    {
        Matrix2x22 result;
        Multiply(ref matrix, ref other, out result);
        return result;
    }

    /// <summary>
    /// Only Row0 and Row1 of the AffineMatrix are read, and each of the four result rows gets three
    /// columns. For Point0 (1,2), Row0 (1,0,3) and Row1 (0,1,4), result Row0 is (1, 2, 1·3+2·4) =
    /// (1, 2, 11).
    /// </summary>
    public static void Multiply(ref Matrix2x22 matrix, ref AffineMatrix other, out Matrix4x3 result)
    {
        double m0x = matrix.Point0.X;
        double m0y = matrix.Point0.Y;
        double m1x = matrix.Point1.X;
        double m1y = matrix.Point1.Y;
        double m2x = matrix.Point2.X;
        double m2y = matrix.Point2.Y;
        double m3x = matrix.Point3.X;
        double m3y = matrix.Point3.Y;
        double o00 = other.Row0.X;
        double o01 = other.Row0.Y;
        double o02 = other.Row0.Z;
        double o10 = other.Row1.X;
        double o11 = other.Row1.Y;
        double o12 = other.Row1.Z;
        result.Row0.X = m0x * o00 + m0y * o10;
        result.Row0.Y = m0x * o01 + m0y * o11;
        result.Row0.Z = m0x * o02 + m0y * o12;
        result.Row1.X = m1x * o00 + m1y * o10;
        result.Row1.Y = m1x * o01 + m1y * o11;
        result.Row1.Z = m1x * o02 + m1y * o12;
        result.Row2.X = m2x * o00 + m2y * o10;
        result.Row2.Y = m2x * o01 + m2y * o11;
        result.Row2.Z = m2x * o02 + m2y * o12;
        result.Row3.X = m3x * o00 + m3y * o10;
        result.Row3.Y = m3x * o01 + m3y * o11;
        result.Row3.Z = m3x * o02 + m3y * o12;
    }

    public static Matrix4x3 Multiply(Matrix2x22 matrix, AffineMatrix other)
    {
        Matrix4x3 result;
        Multiply(ref matrix, ref other, out result);
        return result;
    }

    /// <summary>
    /// Element (i, j) of the 4×4 result is Pi.X·other.Row0[j] + Pi.Y·other.Row1[j], with j running
    /// over X, Y, Z and W.
    /// </summary>
    public static void Multiply(ref Matrix2x22 matrix, ref Matrix2x4 other, out Matrix4x4 result)
    {
        double m0x = matrix.Point0.X;
        double m0y = matrix.Point0.Y;
        double m1x = matrix.Point1.X;
        double m1y = matrix.Point1.Y;
        double m2x = matrix.Point2.X;
        double m2y = matrix.Point2.Y;
        double m3x = matrix.Point3.X;
        double m3y = matrix.Point3.Y;
        double o00 = other.Row0.X;
        double o01 = other.Row0.Y;
        double o02 = other.Row0.Z;
        double o03 = other.Row0.W;
        double o10 = other.Row1.X;
        double o11 = other.Row1.Y;
        double o12 = other.Row1.Z;
        double o13 = other.Row1.W;
        result.Row0.X = m0x * o00 + m0y * o10;
        result.Row0.Y = m0x * o01 + m0y * o11;
        result.Row0.Z = m0x * o02 + m0y * o12;
        result.Row0.W = m0x * o03 + m0y * o13;
        result.Row1.X = m1x * o00 + m1y * o10;
        result.Row1.Y = m1x * o01 + m1y * o11;
        result.Row1.Z = m1x * o02 + m1y * o12;
        result.Row1.W = m1x * o03 + m1y * o13;
        result.Row2.X = m2x * o00 + m2y * o10;
        result.Row2.Y = m2x * o01 + m2y * o11;
        result.Row2.Z = m2x * o02 + m2y * o12;
        result.Row2.W = m2x * o03 + m2y * o13;
        result.Row3.X = m3x * o00 + m3y * o10;
        result.Row3.Y = m3x * o01 + m3y * o11;
        result.Row3.Z = m3x * o02 + m3y * o12;
        result.Row3.W = m3x * o03 + m3y * o13;
    }

    public static Matrix4x4 Multiply(Matrix2x22 matrix, Matrix2x4 other)
    {
        Matrix4x4 result;
        Multiply(ref matrix, ref other, out result);
        return result;
    }

    /// <summary>
    /// Element-wise sum; each component reads both inputs before its own write, so result may alias
    /// either argument.
    /// </summary>
    public static void Add(ref Matrix2x22 left, ref Matrix2x22 right, out Matrix2x22 result)
    {
        result.Point0.X = left.Point0.X + right.Point0.X;
        result.Point0.Y = left.Point0.Y + right.Point0.Y;
        result.Point1.X = left.Point1.X + right.Point1.X;
        result.Point1.Y = left.Point1.Y + right.Point1.Y;
        result.Point2.X = left.Point2.X + right.Point2.X;
        result.Point2.Y = left.Point2.Y + right.Point2.Y;
        result.Point3.X = left.Point3.X + right.Point3.X;
        result.Point3.Y = left.Point3.Y + right.Point3.Y;
    }

    public static Matrix2x22 Add(Matrix2x22 left, Matrix2x22 right)
    {
        Matrix2x22 result;
        Add(ref left, ref right, out result);
        return result;
    }

    /// <summary>
    /// Left minus right, element by element; swapping the arguments negates the result.
    /// </summary>
    public static void Subtract(ref Matrix2x22 left, ref Matrix2x22 right, out Matrix2x22 result)
    {
        result.Point0.X = left.Point0.X - right.Point0.X;
        result.Point0.Y = left.Point0.Y - right.Point0.Y;
        result.Point1.X = left.Point1.X - right.Point1.X;
        result.Point1.Y = left.Point1.Y - right.Point1.Y;
        result.Point2.X = left.Point2.X - right.Point2.X;
        result.Point2.Y = left.Point2.Y - right.Point2.Y;
        result.Point3.X = left.Point3.X - right.Point3.X;
        result.Point3.Y = left.Point3.Y - right.Point3.Y;
    }

    public static Matrix2x22 Subtract(Matrix2x22 left, Matrix2x22 right)
    {
        Matrix2x22 result;
        Subtract(ref left, ref right, out result);
        return result;
    }

    /// <summary>
    /// Transposes into a 2×4: Row0 takes every point's X and Row1 every Y, matching GetXs and
    /// GetYs. Points (1,2), (3,4), (5,6), (7,8) give Row0 (1,3,5,7) and Row1 (2,4,6,8).
    /// </summary>
    public static void ToVectorPair(ref Matrix2x22 matrix, out Matrix2x4 result)
    {
        result.Row0.X = matrix.Point0.X;
        result.Row0.Y = matrix.Point1.X;
        result.Row0.Z = matrix.Point2.X;
        result.Row0.W = matrix.Point3.X;
        result.Row1.X = matrix.Point0.Y;
        result.Row1.Y = matrix.Point1.Y;
        result.Row1.Z = matrix.Point2.Y;
        result.Row1.W = matrix.Point3.Y;
    }

    public static Matrix2x4 ToVectorPair(Matrix2x22 matrix)
    {
        Matrix2x4 result;
        ToVectorPair(ref matrix, out result);
        return result;
    }

    /// <summary>
    /// Both scalar operators route to the same Multiply, so 2 * m and m * 2 give identical results.
    /// </summary>
    public static Matrix2x22 operator *(double scale, Matrix2x22 matrix)
    {
        return Multiply(matrix, scale);
    }

    public static Matrix2x22 operator *(Matrix2x22 matrix, double scale)
    {
        return Multiply(matrix, scale);
    }

    public static Matrix2x22 operator *(Matrix2x22 matrix, Matrix2x2 other)
    {
        return Multiply(matrix, other);
    }

    public static Matrix4x3 operator *(Matrix2x22 matrix, AffineMatrix other)
    {
        return Multiply(matrix, other);
    }

    public static Matrix4x4 operator *(Matrix2x22 matrix, Matrix2x4 other)
    {
        return Multiply(matrix, other);
    }

    public static Matrix2x22 operator +(Matrix2x22 left, Matrix2x22 right)
    {
        return Add(left, right);
    }

    public static Matrix2x22 operator -(Matrix2x22 left, Matrix2x22 right)
    {
        return Subtract(left, right);
    }

    /// <summary>
    /// Delegates to Equals, which compares point by point with Vector22's == operator; != is its
    /// exact negation.
    /// </summary>
    public static bool operator ==(Matrix2x22 left, Matrix2x22 right)
    {
        return left.Equals(right);
    }

    public static bool operator !=(Matrix2x22 left, Matrix2x22 right)
    {
        return !left.Equals(right);
    }

    /// <summary>
    /// The four points fill arguments 0 to 3 of a format string fetched from StringResolver.
    /// </summary>
    public override string ToString()
    {
        return string.Format(StringResolver.ResolveString(-1973078537), Point0, Point1, Point2, Point3);
    }

    /// <summary>
    /// Starts from Point0's hash and folds in each later point as (hash * 397) ^ next, since *
    /// binds tighter than ^, so the order of the points feeds into the result.
    /// </summary>
    public override int GetHashCode()
    {
        int hash = Point0.GetHashCode();
        hash = hash * 397 ^ Point1.GetHashCode();
        hash = hash * 397 ^ Point2.GetHashCode();
        hash = hash * 397 ^ Point3.GetHashCode();
        return hash;
    }

    /// <summary>
    /// Anything that is not a boxed Matrix2x22, null included, is unequal; otherwise it is unboxed
    /// and handed to the typed overload.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (!(obj is Matrix2x22))
        {
            return false;
        }

        return Equals((Matrix2x22)obj);
    }

    public bool Equals(Matrix2x22 other)
    {
        return Point0 == other.Point0 && Point1 == other.Point1 && Point2 == other.Point2 && Point3 == other.Point3;
    }
}
