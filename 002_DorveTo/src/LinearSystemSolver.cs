/*
 * Solves the dense linear system whose coefficient rows are datas and whose right-hand side is
 * others, using Math.NET's matrix Solve, and returns the solution as a plain array.
 */
using System;
using MathNet.Numerics.LinearAlgebra;

internal sealed class LinearSystemSolver : ILinearSolver
{
    double[] ILinearSolver.Solve(
        double[,] datas,
        double[] others)
    {
        // Only the row count is compared with the right-hand side. A 3x2 matrix with a 3-element
        // vector passes this check, and Math.NET is left to deal with the shape.
        if (datas.GetLength(0) != others.Length)
        {
            throw new ArgumentException(
                string.Format(
                    StringResolver.ResolveString(-1973125229),
                    datas.GetLength(0),
                    datas.GetLength(1),
                    others.Length));
        }

        var left =
            Matrix<double>.Build.DenseOfArray(
                datas);

        var right =
            Vector<double>.Build.Dense(
                others);

        var result =
            left.Solve(right).ToArray();

        return result;
    }
}
