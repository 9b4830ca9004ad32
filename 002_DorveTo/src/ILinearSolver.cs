/// <summary>
/// Solves a linear system from a coefficient matrix and right-hand-side values.
/// </summary>
internal interface ILinearSolver
{
    double[] Solve(double[,] matrix, double[] values);
}
