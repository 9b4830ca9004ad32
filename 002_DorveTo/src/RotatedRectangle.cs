/// <summary>
/// A rectangle turned about its centre: what OrientedBoundingBoxSolver.ComputeMinimumAreaBox
/// returns, the centre, the side lengths along the turned axes and the turn.
/// </summary>
internal sealed class RotatedRectangle {
	private readonly Point2D center;
	private readonly Vector2D size;
	private readonly Angle angle;

	public RotatedRectangle(Point2D center, Vector2D size, Angle angle) {
		this.center = center;
		this.size = size;
		this.angle = angle;
	}

	public double GetArea() {
		return size.X * size.Y;
	}
}
