/// <summary>
/// Maps an input value onto a natural cubic spline through the given points and values.
/// </summary>
internal sealed class CubicInterpolator : ICurveAdjuster {
    private readonly MathNet.Numerics.Interpolation.IInterpolation _interpolation;
    /// <summary>
    /// Points and values are paired by position, so both sequences must have the same length and
    /// enough entries for MathNet to build a spline.
    /// </summary>
    public CubicInterpolator(System.Collections.Generic.IEnumerable<double> points, System.Collections.Generic.IEnumerable<double> values) {
        _interpolation = MathNet.Numerics.Interpolate.CubicSpline(points, values);
    }
    /// <summary>
    /// Inputs outside the range of points are extrapolated from the end segments, not clamped.
    /// </summary>
    double ICurveAdjuster.ApplyCurve(double value) {
        return _interpolation.Interpolate(value);
    }
}
