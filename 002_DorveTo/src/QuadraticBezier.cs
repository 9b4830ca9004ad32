/*
 * Holds a quadratic Bézier curve from Start to End, bent toward Control, that can be shifted
 * sideways by Offset. Evaluate returns curve points, and EstimateLength adds up the chord lengths
 * between Evaluate samples, so offset curves are measured along the shifted path.
 */
using System;

[Serializable]
internal struct QuadraticBezier
{
    public Point22 Start;
    public Point22 End;
    public Point22 Control;
    public float Offset;

    public QuadraticBezier(Point22 start, Point22 end, Point22 control)
    {
        Start = start;
        End = end;
        Control = control;
        Offset = 0f;
    }

    public QuadraticBezier(float offset, Point22 start, Point22 end, Point22 control)
    {
        Offset = offset;
        Start = start;
        End = end;
        Control = control;
    }

    public Point22 Evaluate(float t)
    {
        var point = default(Point22);
        float inverse = 1f - t;
        // This is the Bernstein form. At t = 0.5 the weights are 0.25 for Start, 0.5 for Control
        // and 0.25 for End.
        point.X = inverse * inverse * Start.X + 2f * t * inverse * Control.X + t * t * End.X;
        point.Y = inverse * inverse * Start.Y + 2f * t * inverse * Control.Y + t * t * End.Y;

        // A zero offset returns the plain curve point and skips the tangent work.
        if (Offset == 0f)
            return point;

        Point22 tangent;
        // At t = 0, point minus InterpolateStartToControl(0) is Start minus Start, a zero vector.
        // So the direction is taken from Control - Start instead. For t > 0 the difference lies
        // along the curve's tangent.
        if (t == 0f)
            tangent = Control - Start;
        else
            tangent = point - InterpolateStartToControl(t);

        return point + Point22.Perpendicular(tangent).Normalized() * Offset;
    }

    private Point22 InterpolateStartToControl(float t)
    {
        return new Point22
        {
            X = (1f - t) * Start.X + t * Control.X,
            Y = (1f - t) * Start.Y + t * Control.Y
        };
    }

    /// <summary>
    /// Sums chord lengths over samples spaced by step; the loop bound takes in a last sample at or
    /// past t = 1, which is clamped to 1. Step must be positive or the loop never ends.
    /// </summary>
    public float EstimateLength(float step)
    {
        float length = 0f;
        Point22 previous = Evaluate(0f);
        // With step 0.3 the loop samples 0.3, 0.6, 0.9 and 1.2 (clamped to 1), giving four chords.
        for (float t = step; t < 1f + step; t += step)
        {
            Point22 current = Evaluate(Math.Min(t, 1f));
            length += (current - previous).Length();
            previous = current;
        }

        return length;
    }
}
