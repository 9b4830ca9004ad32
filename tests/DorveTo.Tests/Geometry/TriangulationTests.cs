using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace DorveTo.Tests.Geometry
{
    /// <summary>
    /// The triangulation job's mesh step: ContourBuilder.BuildShape turns surveyed points (and, as
    /// SurfaceBuilder hands them on, break lines and an outline) into a TIN (Surface2).
    /// </summary>
    public class TriangulationTests
    {
        [Fact]
        public void AGridOfNinePointsGivesEightTrianglesCoveringItsSquareAndKeepingTheHeights()
        {
            var points = new List<Vector32>();
            for (int x = 0; x <= 2; x++)
            {
                for (int y = 0; y <= 2; y++)
                {
                    points.Add(new Vector32(x, y, x + 10d * y));
                }
            }

            Surface2 tin = ContourBuilder.BuildShape(points);

            var triangles = tin.GetFaceTriangles();
            Assert.Equal(8, triangles.Count);
            Assert.Equal(4d, tin.ComputeSurfaceArea(), 6);
            Assert.Equal(9, tin.GetPoints().Count);
            Assert.All(tin.GetPoints(), p => Assert.Equal(p.X + 10d * p.Y, p.Z, 9));
        }

        [Fact]
        public void APointSurveyedTwiceIsTriangulatedOnce()
        {
            var points = new List<Vector32>
            {
                new Vector32(0d, 0d, 5d), new Vector32(10d, 0d, 5d), new Vector32(10d, 10d, 5d), new Vector32(0d, 10d, 5d),
                new Vector32(10d, 10d, 5d)
            };

            Surface2 tin = ContourBuilder.BuildShape(points);

            Assert.Equal(2, tin.GetFaceTriangles().Count);
            Assert.Equal(4, tin.GetPoints().Count);
        }

        [Fact]
        public void AHoleInsideTheOutlineIsLeftUncovered()
        {
            ItemSequence Square(double min, double max) => GeometryExtensions5.BuildRing(new List<Vector32>
            {
                new Vector32(min, min, 0d), new Vector32(max, min, 0d), new Vector32(max, max, 0d), new Vector32(min, max, 0d)
            });

            Surface2 tin = ContourBuilder.BuildShape(new List<Vector32>(), new List<LineSegment>(), Square(0d, 10d),
                new List<ItemSequence> { Square(4d, 6d) });

            Assert.Equal(96d, tin.ComputeSurfaceArea(), 6);
        }

        [Fact]
        public void PointsOnOneLineGiveNoTriangles()
        {
            var points = new List<Vector32> { new Vector32(0d, 0d, 0d), new Vector32(1d, 1d, 1d), new Vector32(2d, 2d, 2d) };

            Surface2 tin = ContourBuilder.BuildShape(points);

            Assert.True(tin == null || tin.GetFaceTriangles().Count == 0);
        }
    }
}
