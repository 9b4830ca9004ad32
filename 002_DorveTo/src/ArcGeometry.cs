/*
 * Builds sampled polylines along circular arcs described by a FrameSample, whose GetFrame() serves
 * as the centre and GetElevation() as the radius. SampleArcPoints does the stepping. SampleArc,
 * SampleArcByAngle, ArcThroughPoints and SampleArcWithElevation turn their inputs into start and
 * end directions from the centre, call it, and then pin the endpoints or add heights. CircumCircle
 * and TangentCircle build such circles from points, and the last helpers derive a box, an arc
 * length and a circumference from centre and radius.
 */
using System;
using System.Collections.Generic;

///
//
//    Sampling and construction helpers for circular arcs.
//
internal static class ArcGeometry
{
    ///
    //
    //    Samples the arc between two 3D points and interpolates the height linearly
    //    along the sampled path.
    //
    public static ItemList SampleArcWithElevation(this FrameSample arc, Vector32 start, Vector32 end, bool clockwise, int segmentsPerTurn)
    {
        // The arc is sampled in plan and heights are added afterwards; a null path, meaning a
        // start or end direction could not be taken, is passed on as null.
        ReadOnlyFrameList path = SampleArc(arc, GeometryHelper.ToPoint2D(start), GeometryHelper.ToPoint2D(end), clockwise, segmentsPerTurn);
        if (path == null)
        {
            return null;
        }

        double totalLength = GeometryExtensions4.GetLength(path);
        double heightDelta = end.Z - start.Z;
        double travelled = 0.0;
        List<Vector32> points = new List<Vector32>();
        points.Add(start);
        // Only interior samples are visited, because the first and last are the exact 3D start and
        // end. Example: path length 10 and rise 2; a sample reached after 2.5 along the path gets
        // start.Z + 0.5.
        for (int i = 1; i < path.Count - 1; i++)
        {
            Point2D previous = path[i - 1];
            Point2D current = path[i];
            double distance = GeometryHelper.PlanDistance(previous, current);
            travelled += distance;
            // Clamped at 1 so that rounding in the summed distances cannot push z beyond end.Z.
            double ratio = Math.Min(1.0, travelled / totalLength);
            double z = start.Z + ratio * heightDelta;
            points.Add(GeometryHelper.ToVector(current, z));
        }

        points.Add(end);
        return GeometryExtensions4.MakeValidRing(points);
    }

    ///
    //
    //    Samples the arc between two points; the first and last sample are the given points.
    //
    public static ReadOnlyFrameList SampleArc(this FrameSample arc, Point2D start, Point2D end, bool clockwise, int segmentsPerTurn)
    {
        // These are the directions from the centre to each point; if either cannot be taken, the
        // whole sample returns null.
        UnitVector2? startDirection = GeometryHelper.GetDirection(arc.GetFrame(), start);
        UnitVector2? endDirection = GeometryHelper.GetDirection(arc.GetFrame(), end);
        if (!startDirection.HasValue || !endDirection.HasValue)
        {
            return null;
        }

        // At least two segments are requested. The sampled ends lie exactly at radius distance, so
        // they are overwritten with the given points, which need not sit exactly on the circle.
        List<Point2D> points = SampleArcPoints(arc, startDirection.Value, endDirection.Value, clockwise, segmentsPerTurn, 2);
        points[0] = start;
        points[points.Count - 1] = end;
        return GeometryExtensions4.MakeValidPath(points);
    }

    ///
    //
    //    Samples the arc between two angles.
    //
    public static ReadOnlyFrameList SampleArcByAngle(this FrameSample arc, Angle startAngle, Angle endAngle, bool clockwise, int segmentsPerTurn)
    {
        // Angle.Ordinate is fed to Math.Cos and Math.Sin, so it is taken as radians; the resulting
        // unit vectors give the start and end directions.
        Vector2D startDirection = new Vector2D(Math.Cos(startAngle.Ordinate), Math.Sin(startAngle.Ordinate));
        Vector2D endDirection = new Vector2D(Math.Cos(endAngle.Ordinate), Math.Sin(endAngle.Ordinate));
        return GeometryExtensions4.MakeValidPath(SampleArcPoints(arc, startDirection, endDirection, clockwise, segmentsPerTurn, 2));
    }

    ///
    //
    //    Samples the arc between two directions from the centre.
    //
    public static List<Point2D> SampleArcPoints(this FrameSample arc, IScaleProvider startDirection, IScaleProvider endDirection, bool clockwise, int segmentsPerTurn, int? minimumSegments)
    {
        // The segment count is the sweep's share of a full turn times segmentsPerTurn, rounded up:
        // with 16 per turn, a 90 degree sweep gives ceil(4) = 4 and a 100 degree sweep gives
        // ceil(4.44) = 5.
        Angle sweep = VectorMath.DirectedAngleTo(startDirection, endDirection, clockwise);
        int segmentCount = (int)Math.Ceiling(sweep.ToDegrees() * segmentsPerTurn / 360.0);
        // A positive minimum raises the count: a 10 degree sweep at 16 per turn yields 1 and
        // becomes 2 with a minimum of 2.
        if (minimumSegments.HasValue && minimumSegments.Value > 0)
        {
            segmentCount = Math.Max(minimumSegments.Value, segmentCount);
        }

        Angle step = sweep / segmentCount;
        // The start direction is normalised and scaled to the radius. Each sample rotates this
        // vector by a multiple of step and adds it to the centre, which gives segmentCount + 1
        // points including both ends.
        Vector2D radiusVector = VectorMath.Scale(VectorMath.Normalize(startDirection), arc.GetElevation());
        List<Point2D> points = new List<Point2D>();
        for (int i = 0; i <= segmentCount; i++)
        {
            Angle angle = step * i;
            Vector2D offset = VectorMath.Rotate(radiusVector, angle, clockwise);
            Point2D point = arc.GetFrame() + offset;
            points.Add(point);
        }

        return points;
    }

    ///
    //
    //    Samples the arc that starts at the first point, passes the middle point and ends at the last point.
    //
    public static List<Point2D> ArcThroughPoints(Point2D first, Point2D middle, Point2D last, int segmentsPerTurn)
    {
        // Collinear points have no circle, so null is returned.
        FrameSample? circle = CircumCircle(first, middle, last);
        if (!circle.HasValue)
        {
            return null;
        }

        Vector2D toFirst = GeometryHelper.VectorBetween(circle.Value.GetFrame(), first);
        Vector2D toMiddle = GeometryHelper.VectorBetween(circle.Value.GetFrame(), middle);
        Vector2D toLast = GeometryHelper.VectorBetween(circle.Value.GetFrame(), last);
        // Both sweeps are measured clockwise from the first point. If the middle point comes first
        // going clockwise, the clockwise arc from first to last passes through it; otherwise the
        // counter-clockwise arc does.
        Angle middleSweep = VectorMath.DirectedAngleTo(toFirst, toMiddle, true);
        Angle lastSweep = VectorMath.DirectedAngleTo(toFirst, toLast, true);
        bool clockwise = middleSweep < lastSweep;
        return SampleArcPoints(circle.Value, toFirst, toLast, clockwise, segmentsPerTurn, 2);
    }

    ///
    //
    //    Circle through three points; null if the points are collinear.
    //
    public static FrameSample? CircumCircle(Point2D first, Point2D second, Point2D third)
    {
        if (GeometryHelper.AreCollinear(first, second, third))
        {
            return null;
        }

        // These are the slopes of the chords first-second and second-third. The centre is where
        // their perpendicular bisectors meet: X comes from the combined bisector equations, and Y
        // from substituting X back into the first bisector.
        double deltaY1 = second.Y - first.Y;
        double deltaX1 = second.X - first.X;
        double deltaY2 = third.Y - second.Y;
        double deltaX2 = third.X - second.X;
        double slope1 = deltaY1 / deltaX1;
        double slope2 = deltaY2 / deltaX2;
        double centerX = (slope1 * slope2 * (first.Y - third.Y) + slope2 * (first.X + second.X) - slope1 * (second.X + third.X)) / (2.0 * (slope2 - slope1));
        double centerY = -1.0 * (centerX - (first.X + second.X) / 2.0) / slope1 + (first.Y + second.Y) / 2.0;
        Point2D center = new Point2D(centerX, centerY);
        // The radius is the distance from the centre to the first point; the other two points lie
        // at the same distance.
        double radius = GeometryHelper.PlanDistance(center, first);
        return new FrameSample(center, radius);
    }

    ///
    //
    //    Circle that touches the line at its origin and passes through the point.
    //
    public static FrameSample? TangentCircle(PlanePoint line, Point2D point)
    {
        // The direction is replaced by its perpendicular (y, -x), so the centre lies on the normal
        // through the origin and the circle touches the original line there.
        line = new PlanePoint(line.Origin, new Vector2D(line.Direction.GetScaleY(), -line.Direction.GetScaleX()));
        Point2D foot = RayGeometryExtensions.ProjectOntoVector(line, point);
        double pointDistance = GeometryHelper.PlanDistance(foot, point);
        double originDistance = GeometryHelper.PlanDistance(line.Origin, foot);
        // With the foot at distance a from the origin along the normal and the point at distance b
        // from the foot, (a - r)^2 + b^2 = r^2 gives r = (a^2 + b^2) / 2a. Example: a = 2 and b =
        // 2 give r = 2.
        double radius = (Math.Pow(originDistance, 2.0) + Math.Pow(pointDistance, 2.0)) / (2.0 * originDistance);
        Vector2D toPoint = GeometryHelper.VectorBetween(line.Origin, point);
        Angle angle = VectorMath.AngleBetween(line.Direction, toPoint);
        // A point more than 90 degrees away from the normal lies on the other side of the line, so
        // the centre is placed at a negative distance along the normal.
        double signedRadius = angle.ToDegrees() > 90.0 ? -radius : radius;
        return new FrameSample(RayGeometryExtensions.PointAtDistance(line, signedRadius), radius);
    }

    /// <summary>
    /// This is an axis-aligned square around the full circle, centre plus and minus the radius,
    /// whatever part of it an arc covers.
    /// </summary>
    public static Rectangle2 GetBoundingBox(this FrameSample arc)
    {
        return new Rectangle2(arc.GetFrame().X - arc.GetElevation(), arc.GetFrame().Y - arc.GetElevation(), arc.GetFrame().X + arc.GetElevation(), arc.GetFrame().Y + arc.GetElevation());
    }

    public static double ArcLength(this FrameSample arc, Angle angle)
    {
        // The angle's Ordinate is multiplied straight by the radius, so it has to be in radians
        // for this to be a length.
        return angle.Ordinate * arc.GetElevation();
    }

    public static double Circumference(this FrameSample arc)
    {
        return 6.283185307179586 * arc.GetElevation();
    }
}
