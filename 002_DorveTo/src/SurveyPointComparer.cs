/*
 * Presents a list of frames as a spatial index of Point2D. Most members pass their input straight
 * through: a segment is just the two given points, the nearest point is the query point itself,
 * and the area is delegated to TriangleGeometry.Area.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

internal sealed class SurveyPointComparer : ISpatialIndex<Point2D> {
    private readonly ReadOnlyFrameList frames;

    public SurveyPointComparer(ReadOnlyFrameList frames) {
        this.frames = frames;
    }

    [SpecialName]
    public bool IsEmpty() {
        // Always reports non-empty, even when the frames hold no points.
        return false;
    }

    public PointPair2 GetSegment(Point2D start, Point2D end) {
        return new PointPair2(start, end);
    }

    public Point2D GetNearest(Point2D point) {
        return point;
    }

    public double ComputeArea(Point2D a, Point2D b, Point2D c) {
        return TriangleGeometry.Area(a, b, c);
    }

    public IEnumerable<Point2D> GetItems() {
        // Converts the frames into points again on every call.
        return GeometryExtensions4.ToPointList(this.frames);
    }
}
