/*
 * Finds the triangle containing a point through a quadtree of triangle indices. The constructor
 * copies the triangles into an array and gives the root every index, then splits nodes into four,
 * recursing into any child holding more than maxPerNode indices until maxDepth. A triangle goes to
 * each child quadrant it overlaps, judged by whether it covers the node's center and which center
 * or boundary lines its edges cross. A lookup descends by quadrant to a leaf and tests that leaf's
 * candidates with the barycentric check.
 */
using System.Collections.Generic;
using System.Linq;

internal sealed class TriangleIndex
{
    private QuadNode root;

    /// <summary>
    /// Every index list in the tree refers to positions in this array.
    /// </summary>
    internal IScalarSettings[] triangles;

    internal int maxPerNode;

    internal int maxDepth;

    public TriangleIndex(ITriangleSource source, int maxDepth = 10, int maxPerNode = 10)
    {
        this.maxDepth = maxDepth;
        this.maxPerNode = maxPerNode;
        this.triangles = source.GetTriangles().ToArray<DataInfo>();
        int depth = 0;
        this.root = new QuadNode(source.GetBounds(), this, true);
        // Passes depth 1, so along a branch Subdivide runs with depths 1 up to maxDepth; the root
        // is split even when it holds few triangles.
        this.root.Subdivide(depth = depth + 1);
    }

    public IScalarSettings FindTriangle(double x, double y)
    {
        Point2D4 point = new Point2D4(x, y);
        // Candidates are in ascending index order, so a point on an edge shared by two candidates
        // returns the lower index; a point in no candidate yields null.
        foreach (int index in this.root.Query(point))
        {
            IScalarSettings triangle = this.triangles[index];
            if (ContainsPoint(point, triangle.GetLayer(0), triangle.GetLayer(1), triangle.GetLayer(2)))
            {
                return triangle;
            }
        }
        return null;
    }

    /// <summary>
    /// Solves for coordinates u and v along a→b and a→c; the inclusive bounds count edges and
    /// corners as inside. For a=(0,0), b=(1,0), c=(0,1) and point (0.25,0.25): u=-0.25/-1=0.25,
    /// v=0.25/1=0.25, sum 0.5, inside. A collinear triangle zeroes both denominators, and the
    /// resulting infinities or NaN make the test return false.
    /// </summary>
    internal static bool ContainsPoint(Point2D4 point, Point2D4 a, Point2D4 b, Point2D4 c)
    {
        Point2D4 edgeB = new Point2D4(b.X - a.X, b.Y - a.Y);
        Point2D4 edgeC = new Point2D4(c.X - a.X, c.Y - a.Y);
        Point2D4 offset = new Point2D4(point.X - a.X, point.Y - a.Y);
        Point2D4 normalB = new Point2D4(-edgeB.Y, edgeB.X);
        Point2D4 normalC = new Point2D4(-edgeC.Y, edgeC.X);
        double u = CrossProduct(offset, normalC) / CrossProduct(edgeB, normalC);
        double v = CrossProduct(offset, normalB) / CrossProduct(edgeC, normalB);
        return u >= 0d && v >= 0d && u + v <= 1d;
    }

    /// <summary>
    /// Returns a.X*b.X + a.Y*b.Y; with a perpendicular vector as one argument this equals the
    /// two-dimensional cross product of the other pair.
    /// </summary>
    internal static double CrossProduct(Point2D4 a, Point2D4 b)
    {
        return a.X * b.X + a.Y * b.Y;
    }

    private sealed class QuadNode
    {
        private static readonly byte[] quadrantMasks;

        private Bounds bounds;

        private Point2D4 center;

        private TriangleIndex owner;

        private QuadNode[] children;

        /// <summary>
        /// Triangle indices overlapping this node; a node keeps its list after splitting, but
        /// queries read only leaf lists.
        /// </summary>
        private List<int> indices;

        /// <summary>
        /// Bits from quadrantMasks marking children that already received the triangle being
        /// distributed; reset by each Distribute call.
        /// </summary>
        private byte assignedQuadrants;

        public QuadNode(Bounds bounds, TriangleIndex owner, bool isRoot = false)
        {
            this.owner = owner;
            this.bounds = new Bounds(bounds.Left, bounds.Bottom, bounds.Width, bounds.Height);
            this.center = new Point2D4((bounds.Left + bounds.Right) / 2d, (bounds.Bottom + bounds.Top) / 2d);
            this.assignedQuadrants = 0;
            this.children = new QuadNode[4];
            this.indices = new List<int>();
            if (isRoot)
            {
                int count = owner.triangles.Length;
                this.indices.Capacity = count;
                for (int i = 0; i < count; i++)
                {
                    this.indices.Add(i);
                }
            }
        }

        /// <summary>
        /// Returns the leaf's own list, not a copy, so callers must not modify it. A point outside
        /// the root bounds still falls into an edge quadrant and gets candidates.
        /// </summary>
        public List<int> Query(Point2D4 point)
        {
            int quadrant = this.GetQuadrant(point);
            if (this.children[quadrant] == null)
            {
                return this.indices;
            }
            return this.children[quadrant].Query(point);
        }

        public void Subdivide(int depth)
        {
            double width = this.bounds.Right - this.center.X;
            double height = this.bounds.Top - this.center.Y;
            // Children 0 and 1 sit on the bottom edge, 2 and 3 on the center line; left children
            // start at Left and right ones at the center, matching GetQuadrant's numbering.
            Bounds childBounds = new Bounds(this.bounds.Left, this.bounds.Bottom, width, height);
            this.children[0] = new QuadNode(childBounds, this.owner);
            childBounds = new Bounds(this.center.X, this.bounds.Bottom, width, height);
            this.children[1] = new QuadNode(childBounds, this.owner);
            childBounds = new Bounds(this.bounds.Left, this.center.Y, width, height);
            this.children[2] = new QuadNode(childBounds, this.owner);
            childBounds = new Bounds(this.center.X, this.center.Y, width, height);
            this.children[3] = new QuadNode(childBounds, this.owner);
            Point2D4[] corners = new Point2D4[3];
            foreach (int index in this.indices)
            {
                IScalarSettings triangle = this.owner.triangles[index];
                corners[0] = triangle.GetLayer(0);
                corners[1] = triangle.GetLayer(1);
                corners[2] = triangle.GetLayer(2);
                this.Distribute(corners, index);
            }
            // Children are split only after every index is distributed, since a child's final
            // count decides whether it splits.
            for (int i = 0; i < 4; i++)
            {
                if (this.children[i].indices.Count > this.owner.maxPerNode && depth < this.owner.maxDepth)
                {
                    this.children[i].Subdivide(depth + 1);
                }
            }
        }

        private void Distribute(Point2D4[] corners, int index)
        {
            this.assignedQuadrants = 0;
            // A triangle covering the center overlaps all four quadrants.
            if (TriangleIndex.ContainsPoint(this.center, corners[0], corners[1], corners[2]))
            {
                this.AddToQuadrant(index, 0);
                this.AddToQuadrant(index, 1);
                this.AddToQuadrant(index, 2);
                this.AddToQuadrant(index, 3);
                return;
            }
            this.AddEdgeCrossings(corners, index);
            // No crossing means the triangle lies within one quadrant, found from its first
            // corner.
            if (this.assignedQuadrants == 0)
            {
                int quadrant = this.GetQuadrant(corners[0]);
                this.children[quadrant].indices.Add(index);
            }
        }

        private void AddEdgeCrossings(Point2D4[] corners, int index)
        {
            // Starting with previous at 2 visits edges 2→0, 0→1, then 1→2; a zero dx or dy is
            // skipped to avoid dividing by zero.
            int previous = 2;
            int current = 0;
            while (current < 3)
            {
                double dx = corners[current].X - corners[previous].X;
                double dy = corners[current].Y - corners[previous].Y;
                if (dx != 0d)
                {
                    this.CrossVertical(dx, dy, corners, index, previous);
                }
                if (dy != 0d)
                {
                    this.CrossHorizontal(dx, dy, corners, index, previous);
                }
                previous = current++;
            }
        }

        private void CrossVertical(double dx, double dy, Point2D4[] corners, int index, int start)
        {
            // t is the position along the edge where it meets the vertical line, with a slightly
            // widened 0 to 1 window so endpoint hits survive rounding. With center (5,5), bounds 0
            // to 10 and edge (2,3)→(8,3): t=3/6=0.5, y=3 lies below the center, so quadrants 0 and
            // 1 get it; the Left and Right lines give t≈-0.33 and 1.33 and are ignored.
            double t = (this.center.X - corners[start].X) / dx;
            if (t < 1.000001 && t > -1e-06)
            {
                double y = corners[start].Y + t * dy;
                if (y < this.center.Y && y >= this.bounds.Bottom)
                {
                    this.AddToQuadrant(index, 0);
                    this.AddToQuadrant(index, 1);
                }
                else if (y <= this.bounds.Top)
                {
                    this.AddToQuadrant(index, 2);
                    this.AddToQuadrant(index, 3);
                }
            }
            // A hit on the left boundary touches only a left quadrant, 0 below the center or 2
            // otherwise.
            t = (this.bounds.Left - corners[start].X) / dx;
            if (t < 1.000001 && t > -1e-06)
            {
                double y = corners[start].Y + t * dy;
                if (y < this.center.Y && y >= this.bounds.Bottom)
                {
                    this.AddToQuadrant(index, 0);
                }
                else if (y <= this.bounds.Top)
                {
                    this.AddToQuadrant(index, 2);
                }
            }
            t = (this.bounds.Right - corners[start].X) / dx;
            if (t < 1.000001 && t > -1e-06)
            {
                double y = corners[start].Y + t * dy;
                if (y < this.center.Y && y >= this.bounds.Bottom)
                {
                    this.AddToQuadrant(index, 1);
                }
                else if (y <= this.bounds.Top)
                {
                    this.AddToQuadrant(index, 3);
                }
            }
        }

        private void CrossHorizontal(double dx, double dy, Point2D4[] corners, int index, int start)
        {
            // Mirrors CrossVertical for the horizontal center, Bottom and Top lines: a hit right
            // of center goes to quadrants 1 and 3, otherwise to 0 and 2 if not left of Left.
            double t = (this.center.Y - corners[start].Y) / dy;
            double x;
            if (t < 1.000001 && t > -1e-06)
            {
                x = corners[start].X + t * dx;
                if (x > this.center.X && x <= this.bounds.Right)
                {
                    this.AddToQuadrant(index, 1);
                    this.AddToQuadrant(index, 3);
                }
                else if (x >= this.bounds.Left)
                {
                    this.AddToQuadrant(index, 0);
                    this.AddToQuadrant(index, 2);
                }
            }
            t = (this.bounds.Bottom - corners[start].Y) / dy;
            if (t < 1.000001 && t > -1e-06)
            {
                x = corners[start].X + t * dx;
                if (x > this.center.X && x <= this.bounds.Right)
                {
                    this.AddToQuadrant(index, 1);
                }
                else if (x >= this.bounds.Left)
                {
                    this.AddToQuadrant(index, 0);
                }
            }
            t = (this.bounds.Top - corners[start].Y) / dy;
            if (t < 1.000001 && t > -1e-06)
            {
                x = corners[start].X + t * dx;
                if (x > this.center.X && x <= this.bounds.Right)
                {
                    this.AddToQuadrant(index, 3);
                }
                else if (x >= this.bounds.Left)
                {
                    this.AddToQuadrant(index, 2);
                }
            }
        }

        private int GetQuadrant(Point2D4 point)
        {
            // Numbering is 0 below-left, 1 below-right, 2 above-left, 3 above-right; a point on
            // the center's Y counts as above, on its X as left. With center (5,5), point (7,3)
            // becomes 0, then 1.
            int quadrant = 2;
            if (point.Y < this.center.Y)
            {
                quadrant = 0;
            }
            if (point.X > this.center.X)
            {
                quadrant++;
            }
            return quadrant;
        }

        private void AddToQuadrant(int index, int quadrant)
        {
            // Adds the index to a child once per Distribute call, however many crossings name that
            // quadrant.
            if ((this.assignedQuadrants & quadrantMasks[quadrant]) == 0)
            {
                this.children[quadrant].indices.Add(index);
                this.assignedQuadrants |= quadrantMasks[quadrant];
            }
        }
    }
}
