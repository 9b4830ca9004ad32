/*
 * Models a Bezier curve of any degree over a copied list of control points, evaluated in Bernstein
 * form. PointAt weights each control point by C(n-1, i)·t^i·(1-t)^(n-1-i) and sums them. A nonzero
 * Overshoot then moves the result sideways along a unit perpendicular of an estimated tangent.
 * ArcLength sums chords between points sampled through PointAt. The instance overloads pass the
 * stored points and Overshoot to the static ones, which accept any point list.
 */
using System;
using System.Collections.Generic;

[Serializable]
internal struct BezierCurve
{
    /// <summary>
    /// Copied in every constructor, so later changes to the caller's collection do not reach the
    /// curve; in a default instance of the struct it is null.
    /// </summary>
    private List<Point22> _points;

    /// <summary>
    /// Sideways offset added by PointAt; at 0, points lie on the plain curve.
    /// </summary>
    public float Overshoot;

    public BezierCurve(IEnumerable<Point22> points)
    {
        if (points == null)
        {
            throw new ArgumentNullException(StringResolver.ResolveString(-1973202219), StringResolver.ResolveString(-1973202216));
        }
        _points = new List<Point22>(points);
        Overshoot = 0;
    }

    public BezierCurve(params Point22[] points)
    {
        if (points == null)
        {
            throw new ArgumentNullException(StringResolver.ResolveString(-1973202288), StringResolver.ResolveString(-1973202216));
        }
        _points = new List<Point22>(points);
        Overshoot = 0;
    }

    public BezierCurve(float overshoot, params Point22[] points)
    {
        if (points == null)
        {
            throw new ArgumentNullException(StringResolver.ResolveString(-1973202265), StringResolver.ResolveString(-1973202216));
        }
        Overshoot = overshoot;
        _points = new List<Point22>(points);
    }

    public BezierCurve(float overshoot, IEnumerable<Point22> points)
    {
        if (points == null)
        {
            throw new ArgumentNullException(StringResolver.ResolveString(-1973202262), StringResolver.ResolveString(-1973202216));
        }
        Overshoot = overshoot;
        _points = new List<Point22>(points);
    }

    /// <summary>
    /// Returns the stored list itself, so edits made through it change the curve.
    /// </summary>
    public IList<Point22> GetControlPoints()
    {
        return _points;
    }

    public Point22 PointAt(float t)
    {
        return PointAt(_points, t, Overshoot);
    }

    public float ArcLength(float step)
    {
        return ArcLength(_points, step, Overshoot);
    }

    public static float ArcLength(IList<Point22> points, float step)
    {
        return ArcLength(points, step, 0f);
    }

    /// <summary>
    /// Sums chord lengths between samples taken every step along t; a smaller step gives a closer
    /// estimate. The loop runs while t &lt; 1 + step, so a last sample is taken despite float
    /// drift; samples past 1 are clamped to 1.
    /// </summary>
    public static float ArcLength(IList<Point22> points, float step, float overshoot)
    {
        float length = 0f;
        Point22 previous = PointAt(points, 0f, overshoot);
        // step must be positive, or t never reaches 1 + step. With step 0.3, samples fall at about
        // 0.3, 0.6, 0.9 and 1.2, and the last is clamped to 1.
        for (float t = step; t < 1f + step; t += step)
        {
            Point22 current = PointAt(points, Math.Min(t, 1f), overshoot);
            length += (current - previous).Length();
            previous = current;
        }
        return length;
    }

    public static Point22 PointAt(IList<Point22> points, float t)
    {
        return PointAt(points, t, 0f);
    }

    public static Point22 PointAt(IList<Point22> points, float t, float overshoot)
    {
        Point22 point = default(Point22);
        // Example: for control points (0,0), (1,1), (2,0) at t = 0.5, the weights are 0.25, 0.5
        // and 0.25, which gives (1, 0.5). With overshoot 0, an empty list returns the default
        // point.
        double inverse = 1d - t;
        int index = 0;
        foreach (Point22 controlPoint in points)
        {
            float weight = CombinatoricsHelper.Binomial(points.Count - 1, index) * (float)(Math.Pow(t, index) * Math.Pow(inverse, points.Count - 1 - index));
            point.X += weight * controlPoint.X;
            point.Y += weight * controlPoint.Y;
            index++;
        }

        if (overshoot == 0f)
        {
            return point;
        }

        Point22 tangent;
        // The full curve minus the curve over all points but the last equals t times a vector
        // along the derivative, so the difference gives the tangent direction. At t = 0 it
        // vanishes, so the first control leg is used instead, and that needs at least two points.
        if (t != 0f)
        {
            tangent = point - ReducedPointAt(points, t);
        }
        else
        {
            tangent = points[1] - points[0];
        }
        return point + Point22.Perpendicular(tangent).Normalized() * overshoot;
    }

    /// <summary>
    /// Weights use degree Count - 2 over all points but the last.
    /// </summary>
    private static Point22 ReducedPointAt(IList<Point22> points, float t)
    {
        Point22 point = default(Point22);
        double inverse = 1d - t;
        int index = 0;
        foreach (Point22 controlPoint in points)
        {
            if (index > points.Count - 2)
            {
                break;
            }
            float weight = CombinatoricsHelper.Binomial(points.Count - 2, index) * (float)(Math.Pow(t, index) * Math.Pow(inverse, points.Count - 2 - index));
            point.X += weight * controlPoint.X;
            point.Y += weight * controlPoint.Y;
            index++;
        }
        return point;
    }
}
