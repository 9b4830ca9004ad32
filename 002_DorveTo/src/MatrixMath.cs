using System;

/// <summary>
/// Rotations and products of the matrices, for column vectors (M × v), with 4x4 matrices holding
/// the translation in their fourth column.
/// </summary>
internal static class MatrixMath
{
    /// <summary>
    /// The rotation by an angle about an axis, counter-clockwise when the axis points at the
    /// viewer (Rodrigues' formula).
    /// </summary>
    public static Matrix3 CreateRotation(Direction3D axis, Angle angle)
    {
        double c = Math.Cos(angle.Ordinate), s = Math.Sin(angle.Ordinate), t = 1d - c;
        double x = axis.X, y = axis.Y, z = axis.Z;
        return new Matrix3(new double[,]
        {
            { t * x * x + c, t * x * y - s * z, t * x * z + s * y },
            { t * x * y + s * z, t * y * y + c, t * y * z - s * x },
            { t * x * z - s * y, t * y * z + s * x, t * z * z + c },
        });
    }

    /// <summary>
    /// The 4x4 form of a 3x3 matrix, with no translation.
    /// </summary>
    public static double[,] ToMatrix4(Matrix3 matrix)
    {
        double[,] result = new double[4, 4];
        for (int r = 0; r < 3; r++)
        {
            for (int c = 0; c < 3; c++)
            {
                result[r, c] = matrix[r, c];
            }
        }
        result[3, 3] = 1d;
        return result;
    }

    public static Vector33 Multiply(Matrix3 matrix, IPoint3D vector)
    {
        return new Vector33(
            matrix[0, 0] * vector.X + matrix[0, 1] * vector.Y + matrix[0, 2] * vector.Z,
            matrix[1, 0] * vector.X + matrix[1, 1] * vector.Y + matrix[1, 2] * vector.Z,
            matrix[2, 0] * vector.X + matrix[2, 1] * vector.Y + matrix[2, 2] * vector.Z);
    }

    public static Vector4 Multiply(MatrixBase matrix, Vector4 vector)
    {
        double[] result = new double[4];
        for (int r = 0; r < 4; r++)
        {
            result[r] = matrix[r, 0] * vector[0] + matrix[r, 1] * vector[1] + matrix[r, 2] * vector[2] + matrix[r, 3] * vector[3];
        }
        return new Vector4(result[0], result[1], result[2], result[3]);
    }

    public static double[,] Multiply(MatrixBase left, MatrixBase right)
    {
        double[,] result = new double[left.RowCount, right.ColumnCount];
        for (int r = 0; r < left.RowCount; r++)
        {
            for (int c = 0; c < right.ColumnCount; c++)
            {
                double sum = 0d;
                for (int k = 0; k < left.ColumnCount; k++)
                {
                    sum += left[r, k] * right[k, c];
                }
                result[r, c] = sum;
            }
        }
        return result;
    }
}
