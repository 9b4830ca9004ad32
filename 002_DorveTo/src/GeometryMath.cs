/// <summary>
/// Two-dimensional helpers over Point2D4 and Bounds: they intersect two infinite lines, clip a
/// segment to a rectangle with the Liang–Barsky parameter method, and find where a ray from an
/// inside point leaves the rectangle. ProjectSegmentToBounds and RayExitPoint both delegate to
/// TryRayExitPoint and differ only in how they take the direction and report failure.
/// </summary>
internal static class GeometryMath
{
public static void ComputeIntersection(Point2D4 a1, Point2D4 a2, Point2D4 b1, Point2D4 b2, ref Point2D4 result)
{
double dxA = a2.X - a1.X;
double dyA = a2.Y - a1.Y;
double dxB = b2.X - b1.X;
double dyB = b2.Y - b1.Y;
double dx = a1.X - b1.X;
double dy = a1.Y - b1.Y;
// The denominator is the cross product of the two directions, and t is A's parameter, not limited
// to 0..1. Example: a1=(0,0), a2=(2,2), b1=(0,2), b2=(2,0) give a denominator of -8, t=0.5 and a
// result of (1,1).
double denominator = dxA * dyB - dyA * dxB;
double t = (dxB * dy - dyB * dx) / denominator;

result.X = a1.GetX() + t * dxA;
result.Y = a1.GetY() + t * dyA;
}

public static bool ClipSegment(Bounds bounds, Point2D4 start, Point2D4 end, ref Point2D4 clippedStart, ref Point2D4 clippedEnd)
{
double left = bounds.Left;
double right = bounds.Right;
double bottom = bounds.Bottom;
double top = bounds.Top;
double x0 = start.GetX();
double y0 = start.GetY();
double x1 = end.GetX();
double y1 = end.GetY();
double tEnter = 0d;
double tLeave = 1d;
double dx = x1 - x0;
double dy = y1 - y0;
double p = 0d;
double q = 0d;

// Each edge yields p, the direction component toward the outside, and q, the distance to that
// edge; p<0 can raise the entry parameter and p>0 can lower the exit one. Example: with bounds
// 0..10, the segment (-5,5) to (5,5) gets r=0.5 from the left edge and is clipped to (0,5)-(5,5).
for (int edge = 0; edge < 4; edge++)
{
if (edge == 0)
{
p = -dx;
q = -(left - x0);
}

if (edge == 1)
{
p = dx;
q = right - x0;
}

if (edge == 2)
{
p = -dy;
q = -(bottom - y0);
}

if (edge == 3)
{
p = dy;
q = top - y0;
}

double r = q / p;

// A zero p means the segment runs parallel to this edge, and a negative q then puts it wholly
// outside.
if (p == 0d && q < 0d)
return false;

if (p < 0d)
{
if (r > tLeave)
return false;

if (r > tEnter)
tEnter = r;
}
else if (p > 0d)
{
if (r < tEnter)
return false;

if (r < tLeave)
tLeave = r;
}
}

clippedStart.SetX(x0 + tEnter * dx);
clippedStart.SetY(y0 + tEnter * dy);
clippedEnd.SetX(x0 + tLeave * dx);
clippedEnd.SetY(y0 + tLeave * dy);
return true;
}

public static bool ProjectSegmentToBounds(Bounds bounds, Point2D4 start, Point2D4 end, ref Point2D4 exitPoint)
{
return TryRayExitPoint(bounds, start, end.X - start.X, end.Y - start.Y, ref exitPoint);
}

public static Point2D4 RayExitPoint(Bounds bounds, Point2D4 origin, double dx, double dy)
{
Point2D4 exitPoint = new Point2D4();

if (TryRayExitPoint(bounds, origin, dx, dy, ref exitPoint))
return exitPoint;

return null;
}

public static bool TryRayExitPoint(Bounds bounds, Point2D4 origin, double dx, double dy, ref Point2D4 exitPoint)
{
double x = origin.GetX();
double y = origin.GetY();
double left = bounds.Left;
double right = bounds.Right;
double bottom = bounds.Bottom;
double top = bounds.Top;

if (x < left || x > right || y < bottom || y > top)
return false;

double tx, xEdge, yAtX;

if (dx < 0d)
{
tx = (left - x) / dx;
xEdge = left;
yAtX = y + tx * dy;
}
else if (dx > 0d)
{
tx = (right - x) / dx;
xEdge = right;
yAtX = y + tx * dy;
}
else
{
tx = double.MaxValue;
xEdge = yAtX = 0d;
}

double ty, xAtY, yEdge;

if (dy < 0d)
{
ty = (bottom - y) / dy;
xAtY = x + ty * dx;
yEdge = bottom;
}
else if (dy > 0d)
{
ty = (top - y) / dy;
xAtY = x + ty * dx;
yEdge = top;
}
else
{
ty = double.MaxValue;
xAtY = yEdge = 0d;
}

// The smaller parameter wins. Example: origin (5,5) with direction (1,2) in bounds 0..10 gives
// tx=5 and ty=2.5, so the exit is (7.5,10).
if (tx < ty)
{
exitPoint.X = xEdge;
exitPoint.Y = yAtX;
}
else
{
exitPoint.X = xAtY;
exitPoint.Y = yEdge;
}

return true;
}
}
