using System;
using System.Linq;
using Xunit;

namespace DorveTo.Tests.Geometry
{
    /// <summary>
    /// The plane, direction and plan/space rules that the terrain, profile and measuring jobs rest
    /// on, through the program's own geometry classes.
    /// </summary>
    public class GeometryRulesTests
    {
        [Fact]
        public void InterpolatedHeightsRiseWithThePlanDistanceAlongTheLine()
        {
            // Job 31 (interpolate Z): the ends keep their heights; each vertex between takes its
            // share of the rise by the plan distance travelled (3, 7 of 10 m).
            var line = new ItemList(new[] { new Vector32(0d, 0d, 10d), new Vector32(3d, 0d, 0d), new Vector32(3d, 4d, 99d), new Vector32(6d, 4d, 20d) });

            Assert.Equal(new[] { 10d, 13d, 17d, 20d }, line.InterpolateHeights().Select(vertex => Math.Round(vertex.Z, 9)));
        }

        [Fact]
        public void PlaneThroughThreePointsMeasuresSignedDistanceAndCutsSegments()
        {
            // The ground plane z = 2, its corners counter-clockwise seen from above: the normal points up.
            Facet plane = FacetFactory.Create(new Vector32(0d, 0d, 2d), new Vector32(1d, 0d, 2d), new Vector32(0d, 1d, 2d));

            Assert.Equal(3d, FacetFactory.DistanceTo(plane, new Vector32(5d, 5d, 5d)), 12);
            Assert.Equal(-1d, FacetFactory.DistanceTo(plane, new Vector32(5d, 5d, 1d)), 12);

            Vector32? crossing = FacetFactory.Intersect(plane, new LineSegment(new Vector32(1d, 1d, 0d), new Vector32(1d, 1d, 4d)), 1e-9);
            Assert.Equal(new Vector32(1d, 1d, 2d), crossing.Value);
            // Both ends above: the segment does not reach the plane.
            Assert.Null(FacetFactory.Intersect(plane, new LineSegment(new Vector32(1d, 1d, 3d), new Vector32(2d, 1d, 4d)), 1e-9));
        }

        [Fact]
        public void DegenerateTriangleHasNoPlaneAndZeroVectorNoDirection()
        {
            // Three corners on one line span no plane.
            Assert.ThrowsAny<ArgumentException>(() => FacetFactory.Create(new Vector32(0d, 0d, 0d), new Vector32(1d, 1d, 1d), new Vector32(2d, 2d, 2d)));
            Assert.Null(Direction3D.TryCreate(0d, 0d, 0d));
            Assert.ThrowsAny<ArgumentException>(() => Direction3D.Create(0d, 0d, 0d));

            Direction3D up = Direction3D.Create(0d, 0d, 7d);
            Assert.Equal(Direction3D.UnitZ(), up);
            Assert.Equal(1d, Direction3D.Create(3d, 4d, 12d).Length, 12);
        }

        [Fact]
        public void ATriangleGivesHeightsOnItAndOneFlatInPlanGivesNone()
        {
            // The terrain and volume grids take their heights from the TIN's triangles this way
            // (Point2D3): inclusive on the edges, strict inside only.
            var triangle = new Projection(new Triangle(new Vector32(0d, 0d, 0d), new Vector32(4d, 0d, 4d), new Vector32(0d, 4d, 8d)));
            Assert.Equal(3d, triangle.InterpolateZInclusive(new Point2D(1d, 1d)).Value, 12);
            Assert.Equal(2d, triangle.InterpolateZInclusive(new Point2D(2d, 0d)).Value, 12);
            Assert.Null(triangle.InterpolateZStrict(new Point2D(2d, 0d)));
            Assert.Null(triangle.InterpolateZInclusive(new Point2D(3d, 3d)));

            // Corners on one line in plan enclose no ground: no height anywhere, not NaN.
            var flat = new Projection(new Triangle(new Vector32(0d, 0d, 1d), new Vector32(1d, 1d, 2d), new Vector32(2d, 2d, 3d)));
            Assert.Null(flat.InterpolateZInclusive(new Point2D(1d, 1d)));
            Assert.Null(flat.InterpolateZInclusive(new Point2D(0.5d, 0.7d)));
            Assert.Null(flat.InterpolateZStrict(new Point2D(0.5d, 0.7d)));
        }

        [Fact]
        public void PlanMeasuresIgnoreHeightAndBearingsRunClockwiseFromNorth()
        {
            var from = new Vector32(0d, 0d, 10d);
            var to = new Vector32(3d, 4d, 15d);

            // Plan distance 5, space distance sqrt(50).
            Assert.Equal(5d, GeometryHelper.PlanDistance(from, to), 12);
            Assert.Equal(Math.Sqrt(50d), GeometryHelper.Distance(from, to), 12);
            // Rise 5 over a run of 5: slope 1, 45 degrees above the horizontal.
            Assert.Equal(1d, GeometryHelper.GetSlope(from, to), 12);
            Assert.Equal(45d, GeometryHelper.GetInclination(from, to).ToDegrees(), 9);
            // East of the start is 90 degrees, west 270.
            Assert.Equal(90d, GeometryHelper.GetAzimuth(from, new Vector32(1d, 0d, 0d)).ToDegrees(), 9);
            Assert.Equal(270d, GeometryHelper.GetAzimuth(from, new Vector32(-1d, 0d, 0d)).ToDegrees(), 9);
        }

        [Fact]
        public void PlanDirectionOfOnePlaceIsUndefined()
        {
            var p = new Point2D(2d, 3d);

            Assert.Null(GeometryHelper.GetDirection(p, p));
            Assert.Equal(UnitVector2.GetUnitY(), GeometryHelper.GetDirection(p, new Point2D(2d, 9d)).Value);
        }
    }
}
