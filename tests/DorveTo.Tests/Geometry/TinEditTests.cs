using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace DorveTo.Tests.Geometry
{
    /// <summary>
    /// The TIN edit job's edge flip (TinEditingController hands the picked edge to
    /// TopologyOptimizer.TryFlipEdge): an inner edge of a convex pair of triangles turns into the
    /// other diagonal; an outer edge has no second triangle and is refused.
    /// </summary>
    public class TinEditTests
    {
        private static Surface2 Square()
        {
            return ContourBuilder.BuildShape(new List<Vector32>
            {
                new Vector32(0d, 0d, 1d), new Vector32(4d, 0d, 2d), new Vector32(4d, 4d, 3d), new Vector32(0d, 4d, 4d),
            });
        }

        private static bool IsDiagonal(LineSegment edge) => System.Math.Abs(edge.start.X - edge.end.X) > 1d && System.Math.Abs(edge.start.Y - edge.end.Y) > 1d;

        [Fact]
        public void FlippingTheInnerEdgeOfASquareGivesTheOtherDiagonal()
        {
            Surface2 tin = Square();
            LineSegment diagonal = tin.GetEdges().Single(IsDiagonal);

            Assert.True(TopologyOptimizer.TryFlipEdge(tin, diagonal, out Surface2 flipped, out var status));

            Assert.Null(status);
            Assert.Equal(2, flipped.GetFaceTriangles().Count);
            var before = new[] { (diagonal.start.X, diagonal.start.Y), (diagonal.end.X, diagonal.end.Y) };
            var diagonalsAfter = flipped.GetEdges().Where(IsDiagonal).ToList();
            Assert.NotEmpty(diagonalsAfter);
            Assert.All(diagonalsAfter, edge =>
            {
                Assert.DoesNotContain((edge.start.X, edge.start.Y), before);
                Assert.DoesNotContain((edge.end.X, edge.end.Y), before);
            });
            // The corners keep their heights.
            Assert.All(flipped.GetPoints(), p => Assert.Equal(p.X == 0d ? (p.Y == 0d ? 1d : 4d) : (p.Y == 0d ? 2d : 3d), p.Z));
        }

        [Fact]
        public void AnOuterEdgeIsNotFlipped()
        {
            Surface2 tin = Square();
            LineSegment outer = tin.GetEdges().First(edge => !IsDiagonal(edge));

            Assert.False(TopologyOptimizer.TryFlipEdge(tin, outer, out Surface2 flipped, out var status));

            Assert.Null(flipped);
            Assert.Equal(TopologyOptimizer.FlipStatus.TriangleNotFound, status);
        }
    }
}
