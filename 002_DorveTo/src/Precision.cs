/// <summary>
/// Tolerances for comparing computed doubles.
/// </summary>
internal static class Precision
{
    /// <summary>
    /// Values closer than this count as equal: far above double rounding, far below any survey
    /// length.
    /// </summary>
    public const double SmallTolerance = 1e-10;
}
