using System.Collections.Generic;
using System.Linq;
using Clipper2Lib;

/// <summary>
/// Offsets paths on the integer grid (PaintSource points): the paths are gathered with AddPath and
/// Execute writes the offset contours, merged where they overlap. The offsetting is Clipper2's.
/// </summary>
internal sealed class OffsetBuilder
{
    private readonly ClipperOffset offset;

    public OffsetBuilder(double miterLimit, double arcTolerance)
    {
        offset = new ClipperOffset(miterLimit, arcTolerance);
    }

    public void AddPath(List<PaintSource> path, JoinType joinType, OffsetEndType endType)
    {
        Path64 points = new Path64(path.Select(point => new Point64(point.X, point.Y)));
        offset.AddPath(points,
            joinType == JoinType.Round ? Clipper2Lib.JoinType.Round : Clipper2Lib.JoinType.Miter,
            endType == OffsetEndType.OpenButt ? EndType.Butt : EndType.Polygon);
    }

    /// <summary>
    /// Replaces the solution's contents with the contours of the added paths offset by delta.
    /// </summary>
    public void Execute(ref List<List<PaintSource>> solution, double delta)
    {
        Paths64 result = new Paths64();
        offset.Execute(delta, result);
        solution.Clear();
        foreach (Path64 path in result)
        {
            solution.Add(path.Select(point => new PaintSource(point.X, point.Y)).ToList());
        }
    }
}
