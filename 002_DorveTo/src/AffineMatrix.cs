/*
 * Holds a matrix of doubles with two rows and three columns, stored as two Coordinate3D rows, and
 * supplies builders, element and column accessors, and arithmetic over it. Each arithmetic
 * operation has a ref/out form that writes every field of its result. It also has a by-value form
 * or operator that copies its arguments and calls that form. A product takes this matrix on the
 * left and has as many columns as its right operand: 2x2 from Matrix3x2, 2x3 from Matrix3x3 and
 * 2x4 from AffineMatrix2.
 */
using System;
using System.Runtime.CompilerServices;

/// <summary>
/// Mutable value type with public row fields, so a change made to a copy, such as one returned from
/// a method, leaves the source unchanged.
/// </summary>
internal struct AffineMatrix : IEquatable<AffineMatrix>
{
	public Coordinate3D Row0;

	public Coordinate3D Row1;

	public AffineMatrix(Coordinate3D row0, Coordinate3D row1)
	{
		Row0 = row0;
		Row1 = row1;
	}

	public AffineMatrix(double m11, double m12, double m13, double m21, double m22, double m23)
	{
		Row0 = new Coordinate3D(m11, m12, m13);
		Row1 = new Coordinate3D(m21, m22, m23);
	}

	/// <summary>
	/// Because this is a static readonly struct field, its fields cannot be assigned through it.
	/// </summary>
	public static readonly AffineMatrix Zero = new AffineMatrix(Coordinate3D.Zero, Coordinate3D.Zero);

	/// <summary>
	/// Column accessors put row 0's element in the vector's X and row 1's element in its Y.
	/// </summary>
	public Vector22 GetXs()
	{
		return new Vector22(Row0.X, Row1.X);
	}

	public void SetXs(Vector22 value)
	{
		Row0.X = value.X;
		Row1.X = value.Y;
	}

	public Vector22 GetYs()
	{
		return new Vector22(Row0.Y, Row1.Y);
	}

	public void SetYs(Vector22 value)
	{
		Row0.Y = value.X;
		Row1.Y = value.Y;
	}

	public Vector22 GetZs()
	{
		return new Vector22(Row0.Z, Row1.Z);
	}

	public void SetZs(Vector22 value)
	{
		Row0.Z = value.X;
		Row1.Z = value.Y;
	}

	public double GetFirstX()
	{
		return Row0.X;
	}

	public void SetFirstX(double value)
	{
		Row0.X = value;
	}

	public double GetFirstY()
	{
		return Row0.Y;
	}

	public void SetFirstY(double value)
	{
		Row0.Y = value;
	}

	public double GetFirstZ()
	{
		return Row0.Z;
	}

	public void SetFirstZ(double value)
	{
		Row0.Z = value;
	}

	public double GetSecondX()
	{
		return Row1.X;
	}

	public void SetSecondX(double value)
	{
		Row1.X = value;
	}

	public double GetSecondY()
	{
		return Row1.Y;
	}

	public void SetSecondY(double value)
	{
		Row1.Y = value;
	}

	public double GetSecondZ()
	{
		return Row1.Z;
	}

	public void SetSecondZ(double value)
	{
		Row1.Z = value;
	}

	/// <summary>
	/// Reads the diagonal of the left 2x2 block: rows (2,5,9) and (7,3,1) give (2,3).
	/// </summary>
	public Vector22 GetXY()
	{
		return new Vector22(Row0.X, Row1.Y);
	}

	public void SetXY(Vector22 value)
	{
		Row0.X = value.X;
		Row1.Y = value.Y;
	}

	/// <summary>
	/// Trace of the left 2x2 block; rows (2,5,9) and (7,3,1) give 5.
	/// </summary>
	public double GetFirstXPlusSecondY()
	{
		return Row0.X + Row1.Y;
	}

	[IndexerName("Item")]
	public double this[int row, int column]
	{
		get
		{
			// Only the row is checked here; the column goes unchanged to Coordinate3D's indexer,
			// which decides what it accepts.
			switch (row)
			{
			case 0:
				return Row0[column];
			case 1:
				return Row1[column];
			default:
				// A row other than 0 or 1 throws, with a message built from resolved string pieces
				// around the row and column.
				throw new IndexOutOfRangeException(StringResolver.ResolveString(-1973078792) + row.ToString() + StringResolver.ResolveString(-1973322092) + column.ToString() + StringResolver.ResolveString(-1973322067));
			}
		}
		set
		{
			switch (row)
			{
			case 0:
				Row0[column] = value;
				break;
			case 1:
				Row1[column] = value;
				break;
			default:
				// The setter throws the same way for a bad row, and nothing is written.
				throw new IndexOutOfRangeException(StringResolver.ResolveString(-1973078868) + row.ToString() + StringResolver.ResolveString(-1973322092) + column.ToString() + StringResolver.ResolveString(-1973322067));
			}
		}
	}

	/// <summary>
	/// Angle is in radians, as Math.Cos and Math.Sin take it. For π/2 the rows become about (0,1,0)
	/// and (-1,0,0), with residue near 6e-17 in place of the zeros.
	/// </summary>
	public static void RotationZ(double angle, out AffineMatrix result)
	{
		var cos = Math.Cos(angle);
		var sin = Math.Sin(angle);
		result.Row0.X = cos;
		result.Row0.Y = sin;
		result.Row0.Z = 0.0;
		result.Row1.X = 0.0 - sin;
		result.Row1.Y = cos;
		result.Row1.Z = 0.0;
	}

	public static AffineMatrix RotationZ(double angle)
	{
		RotationZ(angle, out var result);
		return result;
	}

	/// <summary>
	/// Uniform scale: the value sits on the diagonal and zero everywhere else, including the Z
	/// column, so 2 gives (2,0,0) and (0,2,0).
	/// </summary>
	public static void Scale(double scale, out AffineMatrix result)
	{
		result.Row0.X = scale;
		result.Row0.Y = 0.0;
		result.Row0.Z = 0.0;
		result.Row1.X = 0.0;
		result.Row1.Y = scale;
		result.Row1.Z = 0.0;
	}

	public static AffineMatrix Scale(double scale)
	{
		Scale(scale, out var result);
		return result;
	}

	public static void Scale(Vector22 scale, out AffineMatrix result)
	{
		result.Row0.X = scale.X;
		result.Row0.Y = 0.0;
		result.Row0.Z = 0.0;
		result.Row1.X = 0.0;
		result.Row1.Y = scale.Y;
		result.Row1.Z = 0.0;
	}

	public static AffineMatrix Scale(Vector22 scale)
	{
		Scale(scale, out var result);
		return result;
	}

	public static void Scale(double scaleX, double scaleY, out AffineMatrix result)
	{
		result.Row0.X = scaleX;
		result.Row0.Y = 0.0;
		result.Row0.Z = 0.0;
		result.Row1.X = 0.0;
		result.Row1.Y = scaleY;
		result.Row1.Z = 0.0;
	}

	public static AffineMatrix Scale(double scaleX, double scaleY)
	{
		Scale(scaleX, scaleY, out var result);
		return result;
	}

	/// <summary>
	/// Each result element depends only on the same element of the input, so one variable may serve
	/// as both matrix and result.
	/// </summary>
	public static void Multiply(ref AffineMatrix matrix, double factor, out AffineMatrix result)
	{
		result.Row0.X = matrix.Row0.X * factor;
		result.Row0.Y = matrix.Row0.Y * factor;
		result.Row0.Z = matrix.Row0.Z * factor;
		result.Row1.X = matrix.Row1.X * factor;
		result.Row1.Y = matrix.Row1.Y * factor;
		result.Row1.Z = matrix.Row1.Z * factor;
	}

	public static AffineMatrix Multiply(AffineMatrix matrix, double factor)
	{
		Multiply(ref matrix, factor, out var result);
		return result;
	}

	/// <summary>
	/// Result element (i,j) is row i of left dotted with column j of right, so the left's third
	/// column meets the right's third row.
	/// </summary>
	public static void Multiply(ref AffineMatrix left, ref Matrix3x2 right, out Matrix2x2 result)
	{
		var a11 = left.Row0.X;
		var a12 = left.Row0.Y;
		var a13 = left.Row0.Z;
		var a21 = left.Row1.X;
		var a22 = left.Row1.Y;
		var a23 = left.Row1.Z;
		var b11 = right.Row0.X;
		var b12 = right.Row0.Y;
		var b21 = right.Row1.X;
		var b22 = right.Row1.Y;
		var b31 = right.Row2.X;
		var b32 = right.Row2.Y;
		result.Row0.X = a11 * b11 + a12 * b21 + a13 * b31;
		result.Row0.Y = a11 * b12 + a12 * b22 + a13 * b32;
		result.Row1.X = a21 * b11 + a22 * b21 + a23 * b31;
		result.Row1.Y = a21 * b12 + a22 * b22 + a23 * b32;
	}

	public static Matrix2x2 Multiply(AffineMatrix left, Matrix3x2 right)
	{
		Multiply(ref left, ref right, out var result);
		return result;
	}

	/// <summary>
	/// Every operand is read into locals before any write, so one variable can be both left and
	/// result. Otherwise, writing Row0.X would corrupt the sums still to come. Example: rows
	/// (1,2,3),(0,1,0) times (1,0,0),(0,1,0),(5,6,1) give (16,20,3) and (0,1,0).
	/// </summary>
	public static void Multiply(ref AffineMatrix left, ref Matrix3x3 right, out AffineMatrix result)
	{
		var a11 = left.Row0.X;
		var a12 = left.Row0.Y;
		var a13 = left.Row0.Z;
		var a21 = left.Row1.X;
		var a22 = left.Row1.Y;
		var a23 = left.Row1.Z;
		var b11 = right.Row0.X;
		var b12 = right.Row0.Y;
		var b13 = right.Row0.Z;
		var b21 = right.Row1.X;
		var b22 = right.Row1.Y;
		var b23 = right.Row1.Z;
		var b31 = right.Row2.X;
		var b32 = right.Row2.Y;
		var b33 = right.Row2.Z;
		result.Row0.X = a11 * b11 + a12 * b21 + a13 * b31;
		result.Row0.Y = a11 * b12 + a12 * b22 + a13 * b32;
		result.Row0.Z = a11 * b13 + a12 * b23 + a13 * b33;
		result.Row1.X = a21 * b11 + a22 * b21 + a23 * b31;
		result.Row1.Y = a21 * b12 + a22 * b22 + a23 * b32;
		result.Row1.Z = a21 * b13 + a22 * b23 + a23 * b33;
	}

	public static AffineMatrix Multiply(AffineMatrix left, Matrix3x3 right)
	{
		Multiply(ref left, ref right, out var result);
		return result;
	}

	/// <summary>
	/// This is the same row-by-column product with a four-column right operand, yielding two rows
	/// of four.
	/// </summary>
	public static void Multiply(ref AffineMatrix left, ref AffineMatrix2 right, out Matrix2x4 result)
	{
		var a11 = left.Row0.X;
		var a12 = left.Row0.Y;
		var a13 = left.Row0.Z;
		var a21 = left.Row1.X;
		var a22 = left.Row1.Y;
		var a23 = left.Row1.Z;
		var b11 = right.Row0.X;
		var b12 = right.Row0.Y;
		var b13 = right.Row0.Z;
		var b14 = right.Row0.W;
		var b21 = right.Row1.X;
		var b22 = right.Row1.Y;
		var b23 = right.Row1.Z;
		var b24 = right.Row1.W;
		var b31 = right.Row2.X;
		var b32 = right.Row2.Y;
		var b33 = right.Row2.Z;
		var b34 = right.Row2.W;
		result.Row0.X = a11 * b11 + a12 * b21 + a13 * b31;
		result.Row0.Y = a11 * b12 + a12 * b22 + a13 * b32;
		result.Row0.Z = a11 * b13 + a12 * b23 + a13 * b33;
		result.Row0.W = a11 * b14 + a12 * b24 + a13 * b34;
		result.Row1.X = a21 * b11 + a22 * b21 + a23 * b31;
		result.Row1.Y = a21 * b12 + a22 * b22 + a23 * b32;
		result.Row1.Z = a21 * b13 + a22 * b23 + a23 * b33;
		result.Row1.W = a21 * b14 + a22 * b24 + a23 * b34;
	}

	public static Matrix2x4 Multiply(AffineMatrix left, AffineMatrix2 right)
	{
		Multiply(ref left, ref right, out var result);
		return result;
	}

	/// <summary>
	/// Element-wise, with each result element reading only its own position, so either operand may
	/// also be the result.
	/// </summary>
	public static void Add(ref AffineMatrix left, ref AffineMatrix right, out AffineMatrix result)
	{
		result.Row0.X = left.Row0.X + right.Row0.X;
		result.Row0.Y = left.Row0.Y + right.Row0.Y;
		result.Row0.Z = left.Row0.Z + right.Row0.Z;
		result.Row1.X = left.Row1.X + right.Row1.X;
		result.Row1.Y = left.Row1.Y + right.Row1.Y;
		result.Row1.Z = left.Row1.Z + right.Row1.Z;
	}

	public static AffineMatrix Add(AffineMatrix left, AffineMatrix right)
	{
		Add(ref left, ref right, out var result);
		return result;
	}

	public static void Subtract(ref AffineMatrix left, ref AffineMatrix right, out AffineMatrix result)
	{
		result.Row0.X = left.Row0.X - right.Row0.X;
		result.Row0.Y = left.Row0.Y - right.Row0.Y;
		result.Row0.Z = left.Row0.Z - right.Row0.Z;
		result.Row1.X = left.Row1.X - right.Row1.X;
		result.Row1.Y = left.Row1.Y - right.Row1.Y;
		result.Row1.Z = left.Row1.Z - right.Row1.Z;
	}

	public static AffineMatrix Subtract(AffineMatrix left, AffineMatrix right)
	{
		Subtract(ref left, ref right, out var result);
		return result;
	}

	/// <summary>
	/// Columns become rows: result row k holds input column k, so row 2 is (Row0.Z, Row1.Z).
	/// </summary>
	public static void Transpose(ref AffineMatrix matrix, out TransposedMatrix3x2 result)
	{
		result.Row0.X = matrix.Row0.X;
		result.Row0.Y = matrix.Row1.X;
		result.Row1.X = matrix.Row0.Y;
		result.Row1.Y = matrix.Row1.Y;
		result.Row2.X = matrix.Row0.Z;
		result.Row2.Y = matrix.Row1.Z;
	}

	public static TransposedMatrix3x2 Transpose(AffineMatrix matrix)
	{
		Transpose(ref matrix, out var result);
		return result;
	}

	/// <summary>
	/// The scalar product is the same whichever side the factor is on.
	/// </summary>
	public static AffineMatrix operator *(double factor, AffineMatrix matrix)
	{
		return Multiply(matrix, factor);
	}

	public static AffineMatrix operator *(AffineMatrix matrix, double factor)
	{
		return Multiply(matrix, factor);
	}

	public static Matrix2x2 operator *(AffineMatrix left, Matrix3x2 right)
	{
		return Multiply(left, right);
	}

	public static AffineMatrix operator *(AffineMatrix left, Matrix3x3 right)
	{
		return Multiply(left, right);
	}

	public static Matrix2x4 operator *(AffineMatrix left, AffineMatrix2 right)
	{
		return Multiply(left, right);
	}

	public static AffineMatrix operator +(AffineMatrix left, AffineMatrix right)
	{
		return Add(left, right);
	}

	public static AffineMatrix operator -(AffineMatrix left, AffineMatrix right)
	{
		return Subtract(left, right);
	}

	/// <summary>
	/// Delegates to Equals(AffineMatrix), so == and != always agree with it.
	/// </summary>
	public static bool operator ==(AffineMatrix left, AffineMatrix right)
	{
		return left.Equals(right);
	}

	public static bool operator !=(AffineMatrix left, AffineMatrix right)
	{
		return !left.Equals(right);
	}

	public override string ToString()
	{
		return string.Format(StringResolver.ResolveString(-1973079038), this.Row0, Row1);
	}

	public override int GetHashCode()
	{
		// Scaling the first row's hash by 397 before the XOR keeps the rows from contributing
		// symmetrically, so swapping them usually changes the hash.
		return Row0.GetHashCode() * 397 ^ Row1.GetHashCode();
	}

	public override bool Equals(object obj)
	{
		// Null and boxed values of other types give false; a boxed AffineMatrix is unboxed and
		// compared row by row.
		if (!(obj is AffineMatrix))
		{
			return false;
		}
		return Equals((AffineMatrix)obj);
	}

	public bool Equals(AffineMatrix other)
	{
		// Equal only when both rows compare equal under Coordinate3D's ==; no tolerance is applied
		// here.
		if (Row0 == other.Row0)
		{
			return Row1 == other.Row1;
		}
		return false;
	}
}
