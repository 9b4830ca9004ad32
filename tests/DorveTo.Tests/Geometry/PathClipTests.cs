using System.Collections.Generic;
using Xunit;

namespace DorveTo.Tests.Geometry
{
    /// <summary>
    /// Clipping a path to a region, reducing a polygon's vertices and the region's bucket index,
    /// through the program's own geometry classes.
    /// </summary>
    public class PathClipTests
    {
        private static readonly ReadOnlyPointList Square = new ReadOnlyPointList(new[] { new Point2D(0d, 0d), new Point2D(10d, 0d), new Point2D(10d, 10d), new Point2D(0d, 10d) });

        [Fact]
        public void PathThatEntersTheRegionAndEndsInsideKeepsItsInsidePart()
        {
            // Starts outside, crosses the left edge at (0,5) and ends inside at (5,5).
            var path = new ReadOnlyFrameList(new[] { new Point2D(-10d, 5d), new Point2D(-5d, 5d), new Point2D(5d, 5d) });

            var pieces = PathMerger.FindCrossingsFor(Square, path, false);

            Assert.Equal(new[] { new Point2D(0d, 5d), new Point2D(5d, 5d) }, Assert.Single(pieces));
        }

        [Fact]
        public void PathWithOnlyItsFirstVertexOutsideIsNotTakenAsWhollyInside()
        {
            // The run inside, (0,5)-(5,5), holds as many points as the path but starts at the edge.
            var path = new ReadOnlyFrameList(new[] { new Point2D(-10d, 5d), new Point2D(5d, 5d) });

            var pieces = PathMerger.FindCrossingsFor(Square, path, false);

            Assert.Equal(new[] { new Point2D(0d, 5d), new Point2D(5d, 5d) }, Assert.Single(pieces));
        }

        [Fact]
        public void PathOverlappingTwoSeparateShapesJoinsThemIntoOneCluster()
        {
            var left = new ReadOnlyPointList(new[] { new Point2D(0d, 0d), new Point2D(2d, 0d), new Point2D(2d, 2d), new Point2D(0d, 2d) });
            var right = new ReadOnlyPointList(new[] { new Point2D(5d, 0d), new Point2D(7d, 0d), new Point2D(7d, 2d), new Point2D(5d, 2d) });
            // Reaches from inside the left square into the right one.
            var bridge = new ReadOnlyPointList(new[] { new Point2D(1d, 0.5d), new Point2D(6d, 0.5d), new Point2D(6d, 1.5d), new Point2D(1d, 1.5d) });

            var clusters = PathMerger.ClusterPaths(new List<ReadOnlyPointList> { left, right, bridge });

            // 4 + 4 + 5 less the two 1 x 1 overlaps.
            Assert.Equal(11d, Assert.Single(clusters).GetArea(), 9);
        }

        [Fact]
        public void ClosedPolygonReductionTakesTheClosingEdgeIntoAccount()
        {
            // (0,5) lies on the closing edge (0,10)-(0,0), so it goes; the result runs round to index 0.
            var polygon = new ReadOnlyPointList(new[] { new Point2D(0d, 0d), new Point2D(10d, 0d), new Point2D(10d, 10d), new Point2D(0d, 10d), new Point2D(0d, 5d) });
            Assert.Equal(new[] { 0, 1, 2, 3, 0 }, PathSimplifier.SimplifyPath(polygon, 0.01));

            // The first vertex (0,5) lies on the edge (0,10)-(0,0) that the join across the start
            // makes: the result starts and ends at index 1.
            polygon = new ReadOnlyPointList(new[] { new Point2D(0d, 5d), new Point2D(0d, 0d), new Point2D(10d, 0d), new Point2D(10d, 10d), new Point2D(0d, 10d) });
            Assert.Equal(new[] { 1, 2, 3, 4, 1 }, PathSimplifier.SimplifyPath(polygon, 0.01));
        }

        [Fact]
        public void SmallRegionListsItselfAsItsBucketItems()
        {
            var index = new SpatialBucketIndex(Square);

            Assert.Same(Square, Assert.Single(index.GetAllBucketItems()));
        }

        [Fact]
        public void EachCornerGivesABisectorSegmentFromThePreviousEdge()
        {
            var specs = SegmentBuilder.BuildSegments(Square);

            Assert.Equal(4, specs.Count);
            // Corner (0,0) joins the closing edge 3 to edge 0; its bisector points into the square.
            Assert.Equal((3, 0), (specs[0].GetFirstValue(), specs[0].GetSecondValue()));
            Assert.Equal(new Point2D(0d, 0d), specs[0].GetSource().Start);
            Assert.Equal(7.0711, specs[0].GetSource().End.X, 4);
            Assert.Equal(7.0711, specs[0].GetSource().End.Y, 4);
        }
    }
}
