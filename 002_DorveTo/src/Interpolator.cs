using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Resamples lines (ItemList, open) and rings (ItemSequence, closed without a repeated point) in
/// plan and takes the heights of the points it places from a surface, height(x, y).
/// </summary>
internal static class Interpolator
{
    /// <summary>
    /// Keeps every vertex and inserts points so that no step in plan is longer than spacing;
    /// every point takes its height from the surface.
    /// </summary>
    public static ItemList Densify(ItemList line, double spacing, Func<double, double, double> height)
    {
        var result = new List<Vector32>();
        for (int i = 0; i < line.Count; i++)
        {
            if (i > 0)
            {
                AddBetween(result, line[i - 1], line[i], spacing, height);
            }
            result.Add(Drape(line[i], height));
        }
        return new ItemList(result);
    }

    /// <summary>
    /// Places points every spacing along the line from its start, and its end; the vertices
    /// between are not kept. Heights come from the surface.
    /// </summary>
    public static ItemList ResampleLine(ItemList line, double spacing, Func<double, double, double> height)
    {
        return new ItemList(Resample(line.ToList(), spacing, height, false));
    }

    /// <summary>
    /// As ResampleLine, round the ring from its first vertex back to it.
    /// </summary>
    public static ItemSequence ResampleRing(ItemSequence ring, double spacing, Func<double, double, double> height)
    {
        return new ItemSequence(Resample(ring.ToList(), spacing, height, true));
    }

    /// <summary>
    /// Rounds each inner corner of the line with an arc of the given radius, drawn with chords
    /// that stray from the arc by no more than tolerance. A corner whose legs are too short for
    /// the radius is rounded with the largest arc that fits.
    /// </summary>
    public static ItemList FilletLine(ItemList line, double distance, double tolerance, Func<double, double, double> height)
    {
        return new ItemList(Fillet(line.ToList(), distance, tolerance, height, false));
    }

    public static ItemSequence FilletRing(ItemSequence ring, double distance, double tolerance, Func<double, double, double> height)
    {
        return new ItemSequence(Fillet(ring.ToList(), distance, tolerance, height, true));
    }

    /// <summary>
    /// The line moved sideways by distance in plan (left of the direction of travel for a
    /// positive distance), its outer corners rounded with chords within tolerance; heights come
    /// from the surface. Progress runs from 0 to 1; a set cancellation stops the work.
    /// </summary>
    public static ItemList OffsetLine(ItemList line, double tolerance, Func<double, double, double> height, double distance,
        IProgress<double> progress, System.Threading.CancellationToken? cancellation)
    {
        return new ItemList(Offset(line.ToList(), tolerance, height, distance, false, progress, cancellation));
    }

    /// <summary>
    /// The ring moved outward by distance (a counter-clockwise ring grows for a positive
    /// distance), as OffsetLine.
    /// </summary>
    public static ItemSequence OffsetRing(ItemSequence ring, double tolerance, Func<double, double, double> height, double distance,
        IProgress<double> progress, System.Threading.CancellationToken? cancellation)
    {
        return new ItemSequence(Offset(ring.ToList(), tolerance, height, distance, true, progress, cancellation));
    }

    /// <summary>
    /// Refines the ring against the surface: each edge is halved while the surface at the middle
    /// lies more than maxError above or below the edge and the halves stay longer than
    /// minimumStep. The vertices keep their heights; inserted points take the surface's.
    /// </summary>
    public static ItemSequence Interpolate(ItemSequence ring, double minimumStep, Func<double, double, double> height, double maxError,
        IProgress<double> progress, System.Threading.CancellationToken? cancellation)
    {
        var result = new List<Vector32>();
        for (int i = 0; i < ring.Count; i++)
        {
            cancellation?.ThrowIfCancellationRequested();
            Vector32 a = ring[i];
            result.Add(a);
            Refine(result, a, ring[(i + 1) % ring.Count], minimumStep, height, maxError);
            progress?.Report((i + 1d) / ring.Count);
        }
        return new ItemSequence(result);
    }

    /// <summary>
    /// The stretches of the ring that run along the border of the sampled area (the edges that
    /// start at borderIndices) are replaced by their convex side: a vertex of the stretch that
    /// turns inward by more than maxAngle is dropped, so the edge closes straight across the cut.
    /// The kept stretch is then sampled every minimumDistance (at least extendDistance apart from
    /// the stretch's ends) with heights from the surface; the other edges stay as they are.
    /// </summary>
    public static ItemSequence RemeshConvexHull(ItemSequence ring, double minimumDistance, Func<double, double, double> height,
        double extendDistance, Angle maxAngle, List<int> borderIndices)
    {
        int count = ring.Count;
        var onBorder = new bool[count];
        foreach (int index in borderIndices)
        {
            onBorder[((index % count) + count) % count] = true;
        }
        double orientation = Math.Sign(SignedArea(ring));
        var kept = new List<int>();
        for (int i = 0; i < count; i++)
        {
            int previous = (i + count - 1) % count;
            // A vertex inside a border stretch (border edges on both sides) is dropped when the
            // ring turns inward there by more than maxAngle.
            if (onBorder[previous] && onBorder[i] && orientation != 0d)
            {
                double turn = Turn(ring[previous], ring[i], ring[(i + 1) % count]) * orientation;
                if (turn < -maxAngle.Ordinate)
                {
                    continue;
                }
            }
            kept.Add(i);
        }
        var result = new List<Vector32>();
        for (int k = 0; k < kept.Count; k++)
        {
            Vector32 a = ring[kept[k]];
            Vector32 b = ring[kept[(k + 1) % kept.Count]];
            result.Add(a);
            if (onBorder[kept[k]])
            {
                double length = PlanDistance(a, b);
                double step = Math.Max(minimumDistance, 1e-9);
                for (double along = Math.Max(step, extendDistance); along < length - Math.Max(step, extendDistance) / 2d; along += step)
                {
                    result.Add(Drape(Lerp(a, b, along / length), height));
                }
            }
        }
        return new ItemSequence(result);
    }

    private static void AddBetween(List<Vector32> result, Vector32 a, Vector32 b, double spacing, Func<double, double, double> height)
    {
        double length = PlanDistance(a, b);
        int pieces = spacing > 0d ? (int)Math.Ceiling(length / spacing) : 1;
        for (int k = 1; k < pieces; k++)
        {
            result.Add(Drape(Lerp(a, b, (double)k / pieces), height));
        }
    }

    private static List<Vector32> Resample(List<Vector32> points, double spacing, Func<double, double, double> height, bool closed)
    {
        var result = new List<Vector32>();
        if (points.Count == 0)
        {
            return result;
        }
        if (closed)
        {
            points.Add(points[0]);
        }
        result.Add(Drape(points[0], height));
        double next = spacing;
        double walked = 0d;
        for (int i = 1; i < points.Count && spacing > 0d; i++)
        {
            double length = PlanDistance(points[i - 1], points[i]);
            while (next < walked + length - 1e-9)
            {
                result.Add(Drape(Lerp(points[i - 1], points[i], (next - walked) / length), height));
                next += spacing;
            }
            walked += length;
        }
        if (!closed && points.Count > 1)
        {
            result.Add(Drape(points[points.Count - 1], height));
        }
        return result;
    }

    private static List<Vector32> Fillet(List<Vector32> points, double radius, double tolerance, Func<double, double, double> height, bool closed)
    {
        int count = points.Count;
        var result = new List<Vector32>();
        for (int i = 0; i < count; i++)
        {
            bool end = !closed && (i == 0 || i == count - 1);
            if (end || count < 3 || radius <= 0d)
            {
                result.Add(Drape(points[i], height));
                continue;
            }
            Vector32 previous = points[(i + count - 1) % count];
            Vector32 corner = points[i];
            Vector32 next = points[(i + 1) % count];
            double turn = Turn(previous, corner, next);
            double legIn = PlanDistance(previous, corner);
            double legOut = PlanDistance(corner, next);
            if (Math.Abs(turn) < 1e-12 || legIn == 0d || legOut == 0d)
            {
                result.Add(Drape(corner, height));
                continue;
            }
            // The arc touches both legs at the same distance from the corner; it may take at most
            // half of each leg, so that neighbouring corners do not overlap.
            double half = Math.Tan(Math.Abs(turn) / 2d);
            double r = Math.Min(radius, Math.Min(legIn, legOut) / 2d / half);
            double back = r * half;
            Vector32 start = Lerp(corner, previous, back / legIn);
            Vector32 stop = Lerp(corner, next, back / legOut);
            // The centre lies on the inner side, at r from the start along the leg's normal.
            double ux = (corner.X - previous.X) / legIn;
            double uy = (corner.Y - previous.Y) / legIn;
            double side = Math.Sign(turn);
            double cx = start.X - uy * r * side;
            double cy = start.Y + ux * r * side;
            int pieces = ArcPieces(r, Math.Abs(turn), tolerance);
            double a0 = Math.Atan2(start.Y - cy, start.X - cx);
            for (int k = 0; k <= pieces; k++)
            {
                double a = a0 + turn * k / pieces;
                double x = k == 0 ? start.X : k == pieces ? stop.X : cx + r * Math.Cos(a);
                double y = k == 0 ? start.Y : k == pieces ? stop.Y : cy + r * Math.Sin(a);
                result.Add(new Vector32(x, y, height(x, y)));
            }
        }
        return result;
    }

    private static List<Vector32> Offset(List<Vector32> points, double tolerance, Func<double, double, double> height, double distance,
        bool closed, IProgress<double> progress, System.Threading.CancellationToken? cancellation)
    {
        int count = points.Count;
        var result = new List<Vector32>();
        // A closed ring moves outward: for a clockwise ring that is to the left of travel.
        double side = closed && SignedArea(points) > 0d ? -distance : distance;
        for (int i = 0; i < count; i++)
        {
            cancellation?.ThrowIfCancellationRequested();
            bool hasIn = closed || i > 0;
            bool hasOut = closed || i < count - 1;
            Vector32 corner = points[i];
            (double x, double y)? normalIn = hasIn ? LeftNormal(points[(i + count - 1) % count], corner) : ((double, double)?)null;
            (double x, double y)? normalOut = hasOut ? LeftNormal(corner, points[(i + 1) % count]) : ((double, double)?)null;
            var first = normalIn ?? normalOut;
            var second = normalOut ?? normalIn;
            if (first == null)
            {
                result.Add(Drape(corner, height));
                continue;
            }
            double turn = hasIn && hasOut ? Turn(points[(i + count - 1) % count], corner, points[(i + 1) % count]) : 0d;
            if (turn * side < 0d && Math.Abs(turn) > 1e-12)
            {
                // The outer side of the corner: an arc of radius |side| round the corner.
                double a0 = Math.Atan2(first.Value.y * side, first.Value.x * side);
                int pieces = ArcPieces(Math.Abs(side), Math.Abs(turn), tolerance);
                for (int k = 0; k <= pieces; k++)
                {
                    double a = a0 + turn * k / pieces;
                    double x = corner.X + Math.Abs(side) * Math.Cos(a);
                    double y = corner.Y + Math.Abs(side) * Math.Sin(a);
                    result.Add(new Vector32(x, y, height(x, y)));
                }
            }
            else
            {
                // The inner side (or a straight run): the two offset legs meet at the mitre.
                double mx = first.Value.x + second.Value.x;
                double my = first.Value.y + second.Value.y;
                double dot = first.Value.x * mx + first.Value.y * my;
                double scale = Math.Abs(dot) > 1e-12 ? side / dot : side;
                double x = corner.X + mx * scale;
                double y = corner.Y + my * scale;
                result.Add(new Vector32(x, y, height(x, y)));
            }
            progress?.Report((i + 1d) / count);
        }
        return result;
    }

    private static void Refine(List<Vector32> result, Vector32 a, Vector32 b, double minimumStep, Func<double, double, double> height, double maxError)
    {
        if (PlanDistance(a, b) / 2d < minimumStep)
        {
            return;
        }
        double x = (a.X + b.X) / 2d;
        double y = (a.Y + b.Y) / 2d;
        double z = height(x, y);
        if (double.IsNaN(z) || Math.Abs(z - (a.Z + b.Z) / 2d) <= maxError)
        {
            return;
        }
        var middle = new Vector32(x, y, z);
        Refine(result, a, middle, minimumStep, height, maxError);
        result.Add(middle);
        Refine(result, middle, b, minimumStep, height, maxError);
    }

    private static int ArcPieces(double radius, double sweep, double tolerance)
    {
        // A chord of angle t strays r(1 - cos(t/2)) from its arc.
        double step = tolerance > 0d && tolerance < radius ? 2d * Math.Acos(1d - tolerance / radius) : sweep;
        return Math.Max(1, (int)Math.Ceiling(sweep / Math.Max(step, 1e-6)));
    }

    /// <summary>The signed turn at b from a-b to b-c in plan, counter-clockwise positive.</summary>
    private static double Turn(Vector32 a, Vector32 b, Vector32 c)
    {
        double inAngle = Math.Atan2(b.Y - a.Y, b.X - a.X);
        double outAngle = Math.Atan2(c.Y - b.Y, c.X - b.X);
        double turn = outAngle - inAngle;
        while (turn > Math.PI) turn -= 2d * Math.PI;
        while (turn < -Math.PI) turn += 2d * Math.PI;
        return turn;
    }

    private static (double x, double y) LeftNormal(Vector32 a, Vector32 b)
    {
        double length = PlanDistance(a, b);
        return length > 0d ? (-(b.Y - a.Y) / length, (b.X - a.X) / length) : (0d, 0d);
    }

    private static double SignedArea(IReadOnlyList<Vector32> ring)
    {
        double sum = 0d;
        for (int i = 0; i < ring.Count; i++)
        {
            Vector32 a = ring[i];
            Vector32 b = ring[(i + 1) % ring.Count];
            sum += a.X * b.Y - b.X * a.Y;
        }
        return sum / 2d;
    }

    private static double PlanDistance(Vector32 a, Vector32 b)
    {
        double dx = b.X - a.X;
        double dy = b.Y - a.Y;
        return Math.Sqrt(dx * dx + dy * dy);
    }

    private static Vector32 Lerp(Vector32 a, Vector32 b, double t) =>
        new Vector32(a.X + (b.X - a.X) * t, a.Y + (b.Y - a.Y) * t, a.Z + (b.Z - a.Z) * t);

    private static Vector32 Drape(Vector32 point, Func<double, double, double> height) =>
        new Vector32(point.X, point.Y, height(point.X, point.Y));
}
