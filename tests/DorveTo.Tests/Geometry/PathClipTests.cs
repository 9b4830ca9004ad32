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
    }
}
