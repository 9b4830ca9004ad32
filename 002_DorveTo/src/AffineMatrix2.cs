/*
 * A 3×4 affine matrix stored as three AngleAxis rows: X, Y and Z of each row form the linear 3×3
 * part, and W holds the translation, with an implicit bottom row of (0,0,0,1). Static factories
 * build rotations, translations and scales, mostly as an out-parameter form that writes every
 * element plus a by-value wrapper that returns the result. Multiply composes two such matrices,
 * Transform applies one to four stacked row vectors, and Invert assumes the linear part's columns
 * are mutually orthogonal. The operators copy their operands and call the by-value static methods,
 * which pass those copies by ref.
 */
using System;
using System.Runtime.CompilerServices;

[Serializable]
internal struct AffineMatrix2 : IEquatable<AffineMatrix2>
{
	/// <summary>
	/// First row: X, Y, Z are the first row of the linear part and W is the x translation, as
	/// CreateTranslation fills it.
	/// </summary>
	public AngleAxis Row0;

	public AngleAxis Row1;

	public AngleAxis Row2;

	/// <summary>
	/// All twelve elements zero, not the identity; multiplying by it discards the translation as
	/// well.
	/// </summary>
	public static AffineMatrix2 Zero = new AffineMatrix2(AngleAxis.Zero, AngleAxis.Zero, AngleAxis.Zero);

	public AffineMatrix2(AngleAxis row0, AngleAxis row1, AngleAxis row2)
	{
		Row0 = row0;
		Row1 = row1;
		Row2 = row2;
	}

	public AffineMatrix2(float m00, float m01, float m02, float m03, float m10, float m11, float m12, float m13, float m20, float m21, float m22, float m23)
	{
		Row0 = new AngleAxis(m00, m01, m02, m03);
		Row1 = new AngleAxis(m10, m11, m12, m13);
		Row2 = new AngleAxis(m20, m21, m22, m23);
	}

	/// <summary>
	/// Each GetColumnN reads the same component from all three rows; columns 0 to 2 span the linear
	/// part.
	/// </summary>
	public Vector34 GetColumn0()
	{
		return new Vector34(Row0.X, Row1.X, Row2.X);
	}

	public Vector34 GetColumn1()
	{
		return new Vector34(Row0.Y, Row1.Y, Row2.Y);
	}

	public Vector34 GetColumn2()
	{
		return new Vector34(Row0.Z, Row1.Z, Row2.Z);
	}

	/// <summary>
	/// Column 3 is the translation vector (x, y, z) that CreateTranslation writes.
	/// </summary>
	public Vector34 GetColumn3()
	{
		return new Vector34(Row0.W, Row1.W, Row2.W);
	}

	/// <summary>
	/// The element setters below write the row fields of this instance, so calling them on a
	/// temporary copy of the struct leaves the original unchanged.
	/// </summary>
	public float GetRow0X()
	{
		return Row0.X;
	}

	public void SetRow0X(float value)
	{
		Row0.X = value;
	}

	public float GetRow0Y()
	{
		return Row0.Y;
	}

	public void SetRow0Y(float value)
	{
		Row0.Y = value;
	}

	public float GetRow0Z()
	{
		return Row0.Z;
	}

	public void SetRow0Z(float value)
	{
		Row0.Z = value;
	}

	public float GetRow0W()
	{
		return Row0.W;
	}

	public void SetRow0W(float value)
	{
		Row0.W = value;
	}

	public float GetRow1X()
	{
		return Row1.X;
	}

	public void SetRow1X(float value)
	{
		Row1.X = value;
	}

	public float GetRow1Y()
	{
		return Row1.Y;
	}

	public void SetRow1Y(float value)
	{
		Row1.Y = value;
	}

	public float GetRow1Z()
	{
		return Row1.Z;
	}

	public void SetRow1Z(float value)
	{
		Row1.Z = value;
	}

	public float GetRow1W()
	{
		return Row1.W;
	}

	public void SetRow1W(float value)
	{
		Row1.W = value;
	}

	public float GetRow2X()
	{
		return Row2.X;
	}

	public void SetRow2X(float value)
	{
		Row2.X = value;
	}

	public float GetRow2Y()
	{
		return Row2.Y;
	}

	public void SetRow2Y(float value)
	{
		Row2.Y = value;
	}

	public float GetRow2Z()
	{
		return Row2.Z;
	}

	public void SetRow2Z(float value)
	{
		Row2.Z = value;
	}

	public float GetRow2W()
	{
		return Row2.W;
	}

	public void SetRow2W(float value)
	{
		Row2.W = value;
	}

	/// <summary>
	/// Only the linear part's diagonal; the W column is never read.
	/// </summary>
	public Vector34 GetDiagonalVector()
	{
		return new Vector34(Row0.X, Row1.Y, Row2.Z);
	}

	/// <summary>
	/// Off-diagonal elements and the translation keep their values.
	/// </summary>
	public void SetDiagonal(Vector34 diagonal)
	{
		Row0.X = diagonal.X;
		Row1.Y = diagonal.Y;
		Row2.Z = diagonal.Z;
	}

	/// <summary>
	/// Sum of the linear diagonal, W excluded; e.g. CreateScale(2, 3, 4) gives 9.
	/// </summary>
	public float Trace()
	{
		return Row0.X + Row1.Y + Row2.Z;
	}

	/// <summary>
	/// Row must be 0, 1 or 2, otherwise IndexOutOfRangeException; the column range is left to the
	/// row's own AngleAxis indexer.
	/// </summary>
	[IndexerName("Item")]
	public float this[int row, int column]
	{
		get
		{
			int rowIndex = row;
			if (rowIndex == 0)
			{
				return Row0[column];
			}
			if (rowIndex == 1)
			{
				return Row1[column];
			}
			if (rowIndex == 2)
			{
				return Row2[column];
			}
			throw new IndexOutOfRangeException(StringResolver.ResolveString(-1973078792) + row + StringResolver.ResolveString(-1973322092) + column + StringResolver.ResolveString(-1973322067));
		}
		set
		{
			// Same rule as the getter: rows 0 to 2 are routed to that row's indexer, any other row
			// throws.
			switch (row)
			{
			case 0:
				Row0[column] = value;
				break;
			case 1:
				Row1[column] = value;
				break;
			case 2:
				Row2[column] = value;
				break;
			default:
				throw new IndexOutOfRangeException(StringResolver.ResolveString(-1973078868) + row + StringResolver.ResolveString(-1973322092) + column + StringResolver.ResolveString(-1973322067));
			}
		}
	}

	/// <summary>
	/// Overwrites this instance with its inverse, under the same orthogonal-column precondition as
	/// the static Invert.
	/// </summary>
	public void Invert()
	{
		this = Invert(this);
	}

	/// <summary>
	/// Axis-angle rotation, angle in radians, with zero translation; the axis is normalized first,
	/// so its length does not matter. Example: axis (0,0,1) with angle π/2 gives cos 0 and sin 1,
	/// so Row0 = (0,-1,0,0) and Row1 = (1,0,0,0).
	/// </summary>
	public static void CreateRotationAxis(Vector34 axis, float angle, out AffineMatrix2 result)
	{
		axis.Normalize();
		float x = axis.X;
		float y = axis.Y;
		float z = axis.Z;
		float cos = (float)Math.Cos(angle);
		float sin = (float)Math.Sin(angle);
		float oneMinusCos = 1f - cos;
		float xx = oneMinusCos * x * x;
		float xy = oneMinusCos * x * y;
		float xz = oneMinusCos * x * z;
		float yy = oneMinusCos * y * y;
		float yz = oneMinusCos * y * z;
		float zz = oneMinusCos * z * z;
		float xSin = sin * x;
		float ySin = sin * y;
		float zSin = sin * z;
		result.Row0.X = xx + cos;
		result.Row0.Y = xy - zSin;
		result.Row0.Z = xz + ySin;
		result.Row0.W = 0f;
		result.Row1.X = xy + zSin;
		result.Row1.Y = yy + cos;
		result.Row1.Z = yz - xSin;
		result.Row1.W = 0f;
		result.Row2.X = xz - ySin;
		result.Row2.Y = yz + xSin;
		result.Row2.Z = zz + cos;
		result.Row2.W = 0f;
	}

	public static AffineMatrix2 CreateRotationAxis(Vector34 axis, float angle)
	{
		CreateRotationAxis(axis, angle, out var result);
		return result;
	}

	/// <summary>
	/// Reads x, y, z through the getters and w from Scalar, and doubles x, y and z once so every
	/// product below already carries the factor 2. Only a unit quaternion gives a pure rotation.
	/// Example: (0,0,0,1) makes every product zero and yields the identity with zero translation.
	/// </summary>
	public static void CreateFromQuaternion(ref Quaternion2 rotation, out AffineMatrix2 result)
	{
		float x = rotation.GetX();
		float y = rotation.GetY();
		float z = rotation.GetZ();
		float w = rotation.Scalar;
		float x2 = 2f * x;
		float y2 = 2f * y;
		float z2 = 2f * z;
		float xx = x2 * x;
		float yy = y2 * y;
		float zz = z2 * z;
		float xy = x2 * y;
		float xz = x2 * z;
		float yz = y2 * z;
		float wx = x2 * w;
		float wy = y2 * w;
		float wz = z2 * w;
		result.Row0.X = 1f - (yy + zz);
		result.Row0.Y = xy + wz;
		result.Row0.Z = xz - wy;
		result.Row0.W = 0f;
		result.Row1.X = xy - wz;
		result.Row1.Y = 1f - (xx + zz);
		result.Row1.Z = yz + wx;
		result.Row1.W = 0f;
		result.Row2.X = xz + wy;
		result.Row2.Y = yz - wx;
		result.Row2.Z = 1f - (xx + yy);
		result.Row2.W = 0f;
	}

	public static AffineMatrix2 CreateFromQuaternion(Quaternion2 rotation)
	{
		CreateFromQuaternion(ref rotation, out var result);
		return result;
	}

	/// <summary>
	/// Rotation about X in radians: Row0 and the translation stay fixed. Example: angle π gives cos
	/// -1 and sin ≈ 0, so Row1.Y and Row2.Z both become -1.
	/// </summary>
	public static void CreateRotationX(float angle, out AffineMatrix2 result)
	{
		float cos = (float)Math.Cos(angle);
		float sin = (float)Math.Sin(angle);
		result.Row0.X = 1f;
		result.Row0.Y = 0f;
		result.Row0.Z = 0f;
		result.Row0.W = 0f;
		result.Row1.X = 0f;
		result.Row1.Y = cos;
		result.Row1.Z = sin;
		result.Row1.W = 0f;
		result.Row2.X = 0f;
		result.Row2.Y = 0f - sin;
		result.Row2.Z = cos;
		result.Row2.W = 0f;
	}

	public static AffineMatrix2 CreateRotationX(float angle)
	{
		CreateRotationX(angle, out var result);
		return result;
	}

	/// <summary>
	/// Rotation about Y in radians: Row1 stays (0,1,0,0) and W is 0 in every row.
	/// </summary>
	public static void CreateRotationY(float angle, out AffineMatrix2 result)
	{
		float cos = (float)Math.Cos(angle);
		float sin = (float)Math.Sin(angle);
		result.Row0.X = cos;
		result.Row0.Y = 0f;
		result.Row0.Z = 0f - sin;
		result.Row0.W = 0f;
		result.Row1.X = 0f;
		result.Row1.Y = 1f;
		result.Row1.Z = 0f;
		result.Row1.W = 0f;
		result.Row2.X = sin;
		result.Row2.Y = 0f;
		result.Row2.Z = cos;
		result.Row2.W = 0f;
	}

	public static AffineMatrix2 CreateRotationY(float angle)
	{
		CreateRotationY(angle, out var result);
		return result;
	}

	/// <summary>
	/// Rotation about Z in radians: Row2 stays (0,0,1,0). Example: angle π/2 gives Row0 = (0,1,0,0)
	/// and Row1 = (-1,0,0,0).
	/// </summary>
	public static void CreateRotationZ(float angle, out AffineMatrix2 result)
	{
		float cos = (float)Math.Cos(angle);
		float sin = (float)Math.Sin(angle);
		result.Row0.X = cos;
		result.Row0.Y = sin;
		result.Row0.Z = 0f;
		result.Row0.W = 0f;
		result.Row1.X = 0f - sin;
		result.Row1.Y = cos;
		result.Row1.Z = 0f;
		result.Row1.W = 0f;
		result.Row2.X = 0f;
		result.Row2.Y = 0f;
		result.Row2.Z = 1f;
		result.Row2.W = 0f;
	}

	public static AffineMatrix2 CreateRotationZ(float angle)
	{
		CreateRotationZ(angle, out var result);
		return result;
	}

	/// <summary>
	/// Identity linear part, with the offset stored in the W of each row.
	/// </summary>
	public static void CreateTranslation(float x, float y, float z, out AffineMatrix2 result)
	{
		result.Row0.X = 1f;
		result.Row0.Y = 0f;
		result.Row0.Z = 0f;
		result.Row0.W = x;
		result.Row1.X = 0f;
		result.Row1.Y = 1f;
		result.Row1.Z = 0f;
		result.Row1.W = y;
		result.Row2.X = 0f;
		result.Row2.Y = 0f;
		result.Row2.Z = 1f;
		result.Row2.W = z;
	}

	/// <summary>
	/// Same layout as the float overload; position is only read.
	/// </summary>
	public static void CreateTranslation(ref Vector34 position, out AffineMatrix2 result)
	{
		result.Row0.X = 1f;
		result.Row0.Y = 0f;
		result.Row0.Z = 0f;
		result.Row0.W = position.X;
		result.Row1.X = 0f;
		result.Row1.Y = 1f;
		result.Row1.Z = 0f;
		result.Row1.W = position.Y;
		result.Row2.X = 0f;
		result.Row2.Y = 0f;
		result.Row2.Z = 1f;
		result.Row2.W = position.Z;
	}

	public static AffineMatrix2 CreateTranslation(float x, float y, float z)
	{
		CreateTranslation(x, y, z, out var result);
		return result;
	}

	public static AffineMatrix2 CreateTranslation(Vector34 position)
	{
		CreateTranslation(position.X, position.Y, position.Z, out var result);
		return result;
	}

	public static AffineMatrix2 CreateScale(float scale)
	{
		return CreateScale(scale, scale, scale);
	}

	public static AffineMatrix2 CreateScale(Vector34 scale)
	{
		return CreateScale(scale.X, scale.Y, scale.Z);
	}

	/// <summary>
	/// Diagonal scale with zero translation. Factors are not checked: a zero factor later makes
	/// Invert divide by zero.
	/// </summary>
	public static AffineMatrix2 CreateScale(float x, float y, float z)
	{
		AffineMatrix2 result = default(AffineMatrix2);
		result.Row0.X = x;
		result.Row0.Y = 0f;
		result.Row0.Z = 0f;
		result.Row0.W = 0f;
		result.Row1.X = 0f;
		result.Row1.Y = y;
		result.Row1.Z = 0f;
		result.Row1.W = 0f;
		result.Row2.X = 0f;
		result.Row2.Y = 0f;
		result.Row2.Z = z;
		result.Row2.W = 0f;
		return result;
	}

	public static Matrix3x3 Transform(AffineMatrix2 matrix, Matrix3x4 vectors)
	{
		Transform(ref matrix, ref vectors, out var result);
		return result;
	}

	/// <summary>
	/// Multiplies the 3×4 matrix by the 4×3 matrix whose rows are vectors.Row0 to Row3, so element
	/// [i][j] sums row i against component j of the four vector rows, with Row3 weighted by W.
	/// Example: matrix = CreateTranslation(1,2,3), vector rows 0 to 2 zero and Row3 = (1,1,1) give
	/// result rows (1,1,1), (2,2,2) and (3,3,3).
	/// </summary>
	public static void Transform(ref AffineMatrix2 matrix, ref Matrix3x4 vectors, out Matrix3x3 result)
	{
		float m00 = matrix.Row0.X;
		float m01 = matrix.Row0.Y;
		float m02 = matrix.Row0.Z;
		float m03 = matrix.Row0.W;
		float m10 = matrix.Row1.X;
		float m11 = matrix.Row1.Y;
		float m12 = matrix.Row1.Z;
		float m13 = matrix.Row1.W;
		float m20 = matrix.Row2.X;
		float m21 = matrix.Row2.Y;
		float m22 = matrix.Row2.Z;
		float m23 = matrix.Row2.W;
		float v0x = vectors.Row0.X;
		float v0y = vectors.Row0.Y;
		float v0z = vectors.Row0.Z;
		float v1x = vectors.Row1.X;
		float v1y = vectors.Row1.Y;
		float v1z = vectors.Row1.Z;
		float v2x = vectors.Row2.X;
		float v2y = vectors.Row2.Y;
		float v2z = vectors.Row2.Z;
		float v3x = vectors.Row3.X;
		float v3y = vectors.Row3.Y;
		float v3z = vectors.Row3.Z;
		result.Row0.X = m00 * v0x + m01 * v1x + m02 * v2x + m03 * v3x;
		result.Row0.Y = m00 * v0y + m01 * v1y + m02 * v2y + m03 * v3y;
		result.Row0.Z = m00 * v0z + m01 * v1z + m02 * v2z + m03 * v3z;
		result.Row1.X = m10 * v0x + m11 * v1x + m12 * v2x + m13 * v3x;
		result.Row1.Y = m10 * v0y + m11 * v1y + m12 * v2y + m13 * v3y;
		result.Row1.Z = m10 * v0z + m11 * v1z + m12 * v2z + m13 * v3z;
		result.Row2.X = m20 * v0x + m21 * v1x + m22 * v2x + m23 * v3x;
		result.Row2.Y = m20 * v0y + m21 * v1y + m22 * v2y + m23 * v3y;
		result.Row2.Z = m20 * v0z + m21 * v1z + m22 * v2z + m23 * v3z;
	}

	public static AffineMatrix2 Multiply(AffineMatrix2 left, AffineMatrix2 right)
	{
		Multiply(ref left, ref right, out var result);
		return result;
	}

	/// <summary>
	/// Composes left·right with the implicit (0,0,0,1) bottom row, so each W is left's linear row
	/// applied to right's translation plus left's own W. Example: translations (1,2,3) and (4,5,6)
	/// give W values 5, 7 and 9. Every input is copied into locals before any write, so result may
	/// be the same variable as left or right.
	/// </summary>
	public static void Multiply(ref AffineMatrix2 left, ref AffineMatrix2 right, out AffineMatrix2 result)
	{
		float l00 = left.Row0.X;
		float l01 = left.Row0.Y;
		float l02 = left.Row0.Z;
		float l03 = left.Row0.W;
		float l10 = left.Row1.X;
		float l11 = left.Row1.Y;
		float l12 = left.Row1.Z;
		float l13 = left.Row1.W;
		float l20 = left.Row2.X;
		float l21 = left.Row2.Y;
		float l22 = left.Row2.Z;
		float l23 = left.Row2.W;
		float r00 = right.Row0.X;
		float r01 = right.Row0.Y;
		float r02 = right.Row0.Z;
		float r03 = right.Row0.W;
		float r10 = right.Row1.X;
		float r11 = right.Row1.Y;
		float r12 = right.Row1.Z;
		float r13 = right.Row1.W;
		float r20 = right.Row2.X;
		float r21 = right.Row2.Y;
		float r22 = right.Row2.Z;
		float r23 = right.Row2.W;
		result.Row0.X = l00 * r00 + l01 * r10 + l02 * r20;
		result.Row0.Y = l00 * r01 + l01 * r11 + l02 * r21;
		result.Row0.Z = l00 * r02 + l01 * r12 + l02 * r22;
		result.Row0.W = l00 * r03 + l01 * r13 + l02 * r23 + l03;
		result.Row1.X = l10 * r00 + l11 * r10 + l12 * r20;
		result.Row1.Y = l10 * r01 + l11 * r11 + l12 * r21;
		result.Row1.Z = l10 * r02 + l11 * r12 + l12 * r22;
		result.Row1.W = l10 * r03 + l11 * r13 + l12 * r23 + l13;
		result.Row2.X = l20 * r00 + l21 * r10 + l22 * r20;
		result.Row2.Y = l20 * r01 + l21 * r11 + l22 * r21;
		result.Row2.Z = l20 * r02 + l21 * r12 + l22 * r22;
		result.Row2.W = l20 * r03 + l21 * r13 + l22 * r23 + l23;
	}

	public static AffineMatrix2 Multiply(AffineMatrix2 matrix, float scale)
	{
		Multiply(ref matrix, scale, out var result);
		return result;
	}

	/// <summary>
	/// Scales all twelve elements, translation column included.
	/// </summary>
	public static void Multiply(ref AffineMatrix2 matrix, float scale, out AffineMatrix2 result)
	{
		result.Row0 = matrix.Row0 * scale;
		result.Row1 = matrix.Row1 * scale;
		result.Row2 = matrix.Row2 * scale;
	}

	public static AffineMatrix2 Add(AffineMatrix2 left, AffineMatrix2 right)
	{
		Add(ref left, ref right, out var result);
		return result;
	}

	/// <summary>
	/// Adds element by element, W included; this is a sum, not a composition of transforms.
	/// </summary>
	public static void Add(ref AffineMatrix2 left, ref AffineMatrix2 right, out AffineMatrix2 result)
	{
		result.Row0 = left.Row0 + right.Row0;
		result.Row1 = left.Row1 + right.Row1;
		result.Row2 = left.Row2 + right.Row2;
	}

	public static AffineMatrix2 Subtract(AffineMatrix2 left, AffineMatrix2 right)
	{
		Subtract(ref left, ref right, out var result);
		return result;
	}

	public static void Subtract(ref AffineMatrix2 left, ref AffineMatrix2 right, out AffineMatrix2 result)
	{
		result.Row0 = left.Row0 - right.Row0;
		result.Row1 = left.Row1 - right.Row1;
		result.Row2 = left.Row2 - right.Row2;
	}

	public static AffineMatrix2 Invert(AffineMatrix2 matrix)
	{
		Invert(ref matrix, out var result);
		return result;
	}

	/// <summary>
	/// Inverts a matrix whose linear columns are mutually orthogonal and nonzero, such as a
	/// rotation with per-axis scale. A zero-length column divides by zero and gives infinite or NaN
	/// elements instead of an exception.
	/// </summary>
	public static void Invert(ref AffineMatrix2 matrix, out AffineMatrix2 result)
	{
		// Built from the linear part's columns, so its rows are the transpose that the row-wise
		// steps below work on.
		Matrix3x3 rotation = new Matrix3x3(matrix.GetColumn0(), matrix.GetColumn1(), matrix.GetColumn2());
		// A column of length s becomes a row scaled by 1/s², which makes the transpose equal the
		// inverse when the columns are orthogonal. Example: a uniform scale of 2 turns row (2,0,0)
		// into (0.5,0,0).
		rotation.Row0 /= rotation.Row0.LengthSquared();
		rotation.Row1 /= rotation.Row1.LengthSquared();
		rotation.Row2 /= rotation.Row2.LengthSquared();
		Vector34 translation = new Vector34(matrix.Row0.W, matrix.Row1.W, matrix.Row2.W);
		// New translation is -(R⁻¹·t). Continuing the scale-2 example with t = (4,0,0): W =
		// -(0.5·4) = -2, which maps x' = 2x + 4 back to x.
		result.Row0 = new AngleAxis(rotation.Row0, 0f - Vector34.Dot(rotation.Row0, translation));
		result.Row1 = new AngleAxis(rotation.Row1, 0f - Vector34.Dot(rotation.Row1, translation));
		result.Row2 = new AngleAxis(rotation.Row2, 0f - Vector34.Dot(rotation.Row2, translation));
	}

	/// <summary>
	/// Packs columns 0 to 3 into Row0 to Row3 of a Matrix3x4, so Row3 holds the translation.
	/// </summary>
	public static Matrix3x4 ToColumnVectors(AffineMatrix2 matrix)
	{
		return new Matrix3x4(matrix.GetColumn0(), matrix.GetColumn1(), matrix.GetColumn2(), matrix.GetColumn3());
	}

	public static void ToColumnVectors(ref AffineMatrix2 matrix, out Matrix3x4 result)
	{
		result.Row0 = matrix.GetColumn0();
		result.Row1 = matrix.GetColumn1();
		result.Row2 = matrix.GetColumn2();
		result.Row3 = matrix.GetColumn3();
	}

	/// <summary>
	/// Operands are copied before delegating, so neither one is modified.
	/// </summary>
	public static Matrix3x3 operator *(AffineMatrix2 left, Matrix3x4 right)
	{
		AffineMatrix2 matrix = left;
		Matrix3x4 vectors = right;
		return Transform(matrix, vectors);
	}

	public static AffineMatrix2 operator *(AffineMatrix2 left, AffineMatrix2 right)
	{
		AffineMatrix2 first = left;
		AffineMatrix2 second = right;
		return Multiply(first, second);
	}

	public static AffineMatrix2 operator *(AffineMatrix2 left, float right)
	{
		AffineMatrix2 matrix = left;
		float scale = right;
		return Multiply(matrix, scale);
	}

	public static AffineMatrix2 operator +(AffineMatrix2 left, AffineMatrix2 right)
	{
		AffineMatrix2 first = left;
		AffineMatrix2 second = right;
		return Add(first, second);
	}

	public static AffineMatrix2 operator -(AffineMatrix2 left, AffineMatrix2 right)
	{
		AffineMatrix2 first = left;
		AffineMatrix2 second = right;
		return Subtract(first, second);
	}

	/// <summary>
	/// Compares row by row with AngleAxis ==; no tolerance is applied here, so values that differ
	/// only by rounding compare unequal.
	/// </summary>
	public static bool operator ==(AffineMatrix2 left, AffineMatrix2 right)
	{
		AffineMatrix2 other = right;
		return left.Equals(other);
	}

	public static bool operator !=(AffineMatrix2 left, AffineMatrix2 right)
	{
		AffineMatrix2 other = right;
		return !left.Equals(other);
	}

	public override string ToString()
	{
		return string.Format(StringResolver.ResolveString(-1973079020), Row0, Row1, Row2);
	}

	/// <summary>
	/// Folds the row hashes with multiplier 397 and XOR, so the result depends on row order.
	/// </summary>
	public override int GetHashCode()
	{
		int hash = Row0.GetHashCode();
		hash = (hash * 397) ^ Row1.GetHashCode();
		return (hash * 397) ^ Row2.GetHashCode();
	}

	/// <summary>
	/// Null or any non-AffineMatrix2 object returns false.
	/// </summary>
	public override bool Equals(object obj)
	{
		if (!(obj is AffineMatrix2 other))
		{
			return false;
		}
		return Equals((AffineMatrix2)other);
	}

	/// <summary>
	/// Stops at the first unequal row; Row2 is compared only when Row0 and Row1 match.
	/// </summary>
	public bool Equals(AffineMatrix2 other)
	{
		if (Row0 == other.Row0 && Row1 == other.Row1)
		{
			return Row2 == other.Row2;
		}
		return false;
	}
}
