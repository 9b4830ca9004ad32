/// <summary>
/// Projects the three points to 2D with GeometryHelper.ToPoint2D and returns TriangleGeometry.Area
/// of the resulting triangle.
/// </summary>
internal sealed class TripleMetricCalculator : GeometryPointAdapter
{
    public TripleMetricCalculator(ItemList layer) : base(layer) { }

    public override double ComputeArea(Vector32 from, Vector32 to, Vector32 fromSeriesPosition) =>
        TriangleGeometry.Area(
            GeometryHelper.ToPoint2D(from),
            GeometryHelper.ToPoint2D(to),
            GeometryHelper.ToPoint2D(fromSeriesPosition));
}
