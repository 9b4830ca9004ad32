/// <summary>
/// The coordinate adapter measured in plan: the area of three vertices is that of their X and Y,
/// as TripleMetricCalculator does for the item list adapter.
/// </summary>
internal sealed class MeasureEvaluator : CoordinateAdapter
{
    public MeasureEvaluator(ItemSequence items) : base(items)
    {
    }

    public override double ComputeArea(Vector32 a, Vector32 b, Vector32 c) =>
        TriangleGeometry.Area(
            GeometryHelper.ToPoint2D(a),
            GeometryHelper.ToPoint2D(b),
            GeometryHelper.ToPoint2D(c));
}
