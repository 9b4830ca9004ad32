/// <summary>
/// Builds rotation matrices and applies TransformMatrix to points, matrices, segments and
/// Measurement2 values. Vector32 points are lifted to homogeneous form with w = 1, so the full
/// matrix, translation included, applies to them. IPoint3D targets pass only through the upper-left
/// 3×3 block from ToMatrix3, so translation does not reach them. The segment and Measurement2
/// overloads transform each part through these; Bounds is cast to IPoint3D and so takes the 3×3
/// path.
/// </summary>
internal static class TransformExtensions
{
	public static TransformMatrix CreateMatrix(Angle angle, IPoint3D axis)
	{
		// The axis is normalised first so the rotation depends only on its direction.
		var direction = VectorExtensions2.ToUnitVector(axis);
		return new TransformMatrix(MatrixMath.ToMatrix4(MatrixMath.CreateRotation(direction, angle)));
	}

	public static Vector33 Transform(this TransformMatrix action, IPoint3D target)
	{
		return MatrixMath.Multiply(action.ToMatrix3(), target);
	}

	public static Vector32 Transform(this TransformMatrix action, Vector32 target)
	{
		var vector = new Vector4(target.X, target.Y, target.Z, 1d);
		var transformed = MatrixMath.Multiply(action, vector);
		return new Vector32(transformed.GetLeft(), transformed.GetTop(), transformed.GetRight());
	}

	/// <summary>
	/// The result is action × target, so target is applied first when the product later transforms
	/// a point.
	/// </summary>
	public static TransformMatrix Transform(this TransformMatrix action, TransformMatrix target)
	{
		return new TransformMatrix(MatrixMath.Multiply(action, target));
	}

	public static Matrix3 ToMatrix3(this TransformMatrix action)
	{
		// Copies the upper-left 3×3 block, dropping the fourth row and column.
		double[,] data = new double[3, 3];
		data[0, 0] = action[0, 0];
		data[0, 1] = action[0, 1];
		data[0, 2] = action[0, 2];
		data[1, 0] = action[1, 0];
		data[1, 1] = action[1, 1];
		data[1, 2] = action[1, 2];
		data[2, 0] = action[2, 0];
		data[2, 1] = action[2, 1];
		data[2, 2] = action[2, 2];
		return new Matrix3(data);
	}

	public static LineSegment Transform(this TransformMatrix action, LineSegment target)
	{
		return new LineSegment(action.Transform(target.start), action.Transform(target.end));
	}

	public static Measurement2 Transform(this TransformMatrix action, Measurement2 target)
	{
		return new Measurement2(action.Transform(target.Origin), action.Transform((IPoint3D)target.Bounds));
	}
}
