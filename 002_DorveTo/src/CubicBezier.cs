using System;

/// <summary>
/// A cubic Bézier segment, optionally offset sideways from its path.
/// </summary>
[Serializable]
internal struct CubicBezier
{
    public Point22 StartPoint;
    public Point22 EndPoint;
    public Point22 ControlPoint1;
    public Point22 ControlPoint2;
    public float Offset;

    public CubicBezier(Point22 startPoint, Point22 endPoint, Point22 controlPoint1, Point22 controlPoint2)
    {
        this.StartPoint = startPoint;
        this.EndPoint = endPoint;
        this.ControlPoint1 = controlPoint1;
        this.ControlPoint2 = controlPoint2;
        this.Offset = 0f;
    }

    public CubicBezier(float offset, Point22 startPoint, Point22 endPoint, Point22 controlPoint1, Point22 controlPoint2)
    {
        this.Offset = offset;
        this.StartPoint = startPoint;
        this.EndPoint = endPoint;
        this.ControlPoint1 = controlPoint1;
        this.ControlPoint2 = controlPoint2;
    }

    /// <summary>
    /// Gets the point at parameter t, shifted by the offset.
    /// </summary>
    public Point22 PointAt(float t)
    {
        Point22 point = default(Point22);
        // Bernstein form with u = 1 - t; at t = 0 this gives StartPoint and at t = 1 EndPoint.
        float u = 1f - t;
        point.X = this.StartPoint.X * u * u * u + this.ControlPoint1.X * 3f * t * u * u + this.ControlPoint2.X * 3f * t * t * u + this.EndPoint.X * t * t * t;
        point.Y = this.StartPoint.Y * u * u * u + this.ControlPoint1.Y * 3f * t * u * u + this.ControlPoint2.Y * 3f * t * t * u + this.EndPoint.Y * t * t * t;
        // Exact float comparison: only a true zero offset skips the tangent work.
        if (this.Offset == 0f)
        {
            return point;
        }

        Point22 direction;
        // At t = 0 the difference below would be zero, because both curves start at StartPoint, so
        // the first control leg gives the start direction instead.
        if (t == 0f)
        {
            direction = this.ControlPoint1 - this.StartPoint;
        }
        else
        {
            // Differences from the quadratic on StartPoint, ControlPoint1 and ControlPoint2 give
            // the direction used for the sideways shift; at t = 1 this is EndPoint -
            // ControlPoint2.
            direction = point - this.QuadraticPointAt(t);
        }
        // The direction is transformed before scaling, so Offset is measured in point units along
        // the result; its sign picks the side.
        return point + Point22.Perpendicular(direction).Normalized() * this.Offset;
    }

    private Point22 QuadraticPointAt(float t)
    {
        Point22 point = default(Point22);
        float u = 1f - t;
        point.X = u * u * this.StartPoint.X + 2f * t * u * this.ControlPoint1.X + t * t * this.ControlPoint2.X;
        point.Y = u * u * this.StartPoint.Y + 2f * t * u * this.ControlPoint1.Y + t * t * this.ControlPoint2.Y;
        return point;
    }

    /// <summary>
    /// Approximates the curve length by summing chords of the given step.
    /// </summary>
    public float ApproximateLength(float step)
    {
        // Chord sum, which never exceeds the true length of the path and comes closer as step
        // shrinks.
        float length = 0f;
        Point22 previous = this.PointAt(0f);
        // The bound 1 + step lets t reach or just pass 1 despite float drift, and each sample is
        // clamped to 1; with step 0.25 the samples are 0.25, 0.5, 0.75 and 1. A step of zero or
        // less never ends.
        for (float t = step; t < 1f + step; t += step)
        {
            Point22 current = this.PointAt(Math.Min(t, 1f));
            length += (current - previous).Length();
            previous = current;
        }
        return length;
    }
}
