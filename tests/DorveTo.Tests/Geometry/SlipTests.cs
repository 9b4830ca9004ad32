using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Surface;
using Xunit;

namespace DorveTo.Tests.Geometry
{
    /// <summary>
    /// Slips that gave wrong results: the terrain height between samples, the cut/fill map's centres
    /// (a half cell off; a centre of cut at NaN where the outline reaches past the ground),
    /// a marker's placement and a TIN edge flipped twice.
    /// </summary>
    public class SlipTests
    {
        [Fact]
        public void TheHeightBetweenGridSamplesIsTheirBilinearBlend()
        {
            // Two samples a side over 1 x 1: the first row (y = 0) at 0, the second (y = 1) at 10.
            var grid = new ElevationGrid(new float[,] { { 0f, 0f }, { 10f, 10f } }, 0f, -99999f,
                new Rectangle2(0d, 0d, 1d, 1d), default, default);

            Assert.Equal(0d, GridExtensions.Interpolate(grid, 0.5d, 0d), 6);
            Assert.Equal(2.5d, GridExtensions.Interpolate(grid, 0.3d, 0.25d), 6);
        }

        [Fact]
        public async Task TheCentreOfAnEvenFillIsTheMiddleOfItsOutline()
        {
            IPagedSource states = VolumeTests.States(VolumeTests.Tin(1d, 1d), VolumeTests.Tin(3d, 3d));
            var document = new SurveyGridController(null, null);
            IItemResolver2 resolver = new TerrainSurfaceFactory(document, states);

            // The second outline reaches past the surveyed ground, where the difference is zero: no cut.
            var beyond = new ReadOnlyPointList(new[] { new Point2D(0d, 0d), new Point2D(20d, 0d), new Point2D(20d, 20d), new Point2D(0d, 20d) });
            foreach (var outline in new[] { VolumeTests.Square, beyond })
            {
                var (cut, fill) = await ((IFileDownloader)new TileStatsCalculator(resolver, document)).DownloadRange(
                    outline, states.GetItemAt(null, 100), states.GetItemAt(1, 100), p => Task.CompletedTask);

                Assert.Null(cut);
                Assert.Equal(5d, fill.Value.X, 6);
                Assert.Equal(5d, fill.Value.Y, 6);
            }
        }

        [Fact]
        public void AMarkerIsSizedTurnedAndMovedToItsPosition()
        {
            // As GeometryFactory makes it: position, orientation (here none), size.
            var marker = new ShapeRenderer(new Vector34(10f, 20f, 30f), new Quaternion2(0f, 0f, 0f, 1f), new Vector34(2f, 3f, 4f),
                true, MarkerKind.Default, null, null);

            Assert.Equal(new float[] { 2, 0, 0, 0, 0, 3, 0, 0, 0, 0, 4, 0, 10, 20, 30, 1 }, marker.GetMatrixValues());
        }

        [Fact]
        public void APointStraightAboveTheSurfaceOriginTakesTheOriginHeight()
        {
            // The surface runs from (0, 0, 10) one down for each one along X.
            var surface = new Measurement2(new Vector32(0d, 0d, 10d), new Vector33(1d, 0d, -1d));

            Assert.Equal(7d, SurfaceProjection.ProjectToSurface(surface, new Vector32(3d, 0d, 50d)).Value.Z, 6);
            Vector32 above = SurfaceProjection.ProjectToSurface(surface, new Vector32(0d, 0d, 50d)).Value;
            Assert.Equal(new[] { 0d, 0d, 10d }, new[] { above.X, above.Y, above.Z });
        }

        [Fact]
        public void AHitAtTheSurfaceOriginIsKept()
        {
            var surface = new Measurement2(new Vector32(0d, 0d, 10d), new Vector33(1d, 0d, -1d));

            // A point at the origin's height meets the surface's line at the origin itself.
            Vector32 hit = SurfaceProjection.ValidateSurfaceHit(surface, new Vector32(5d, 5d, 10d)).Value;
            Assert.Equal(new[] { 0d, 0d, 10d }, new[] { hit.X, hit.Y, hit.Z });
        }

        [Fact]
        public void AFlippedEdgeCanBeFlippedBack()
        {
            Surface2 tin = ContourBuilder.BuildShape(new List<Vector32>
            {
                new Vector32(0d, 0d, 1d), new Vector32(4d, 0d, 2d), new Vector32(4d, 4d, 3d), new Vector32(0d, 4d, 4d),
            });
            bool IsDiagonal(LineSegment edge) => System.Math.Abs(edge.start.X - edge.end.X) > 1d && System.Math.Abs(edge.start.Y - edge.end.Y) > 1d;

            Assert.True(TopologyOptimizer.TryFlipEdge(tin, tin.GetEdges().Single(IsDiagonal), out Surface2 flipped, out _));
            // The two triangles share the new diagonal and their corners: a square of 4 points and 5 edges.
            Assert.Equal(4, flipped.GetPoints().Count);
            Assert.Equal(5, flipped.GetEdges().Count);

            Assert.True(TopologyOptimizer.TryFlipEdge(flipped, flipped.GetEdges().Single(IsDiagonal), out Surface2 back, out _));
            Assert.Equal(5, back.GetEdges().Count);
        }
    }
}
