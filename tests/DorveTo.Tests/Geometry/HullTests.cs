using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace DorveTo.Tests.Geometry
{
    /// <summary>
    /// The hull job's outline of all points (SelectionBuilder's primary result): GeometryExtensions5
    /// .CreateRing reduces the surveyed points to the convex hull, keeps the points that lie on its
    /// edges, and gives each corner the lowest height surveyed there.
    /// </summary>
    public class HullTests
    {
        [Fact]
        public void TheOutlineOfAPointSetIsItsHullWithEdgePointsAtTheLowestHeights()
        {
            var points = new List<Vector32>
            {
                new Vector32(0d, 0d, 5d), new Vector32(10d, 0d, 1d), new Vector32(10d, 10d, 1d), new Vector32(0d, 10d, 1d),
                new Vector32(5d, 0d, 1d),   // on the southern edge
                new Vector32(5d, 5d, 9d),   // inside
                new Vector32(0d, 0d, 2d),   // the south-west corner surveyed again, lower
            };

            var ring = GeometryExtensions5.CreateRing(points);

            var places = ring.Select(p => (p.X, p.Y)).Distinct().ToList();
            Assert.Equal(5, places.Count);
            Assert.Contains((5d, 0d), places);
            Assert.DoesNotContain((5d, 5d), places);
            Assert.All(ring.Where(p => p.X == 0d && p.Y == 0d), p => Assert.Equal(2d, p.Z));
        }

        [Fact]
        public void FewerThanThreePlacesGiveNoOutline()
        {
            var points = new List<Vector32> { new Vector32(0d, 0d, 0d), new Vector32(1d, 1d, 0d), new Vector32(1d, 1d, 3d) };

            Assert.Null(GeometryExtensions5.CreateRing(points));
        }
    }
}
