using System.Collections.Generic;
using DorveTo.Core.Common.Domain.CoordinateSystem;
using Xunit;

namespace DorveTo.Tests.Geometry
{
    /// <summary>
    /// The contour job's tracing step: ContourCell walks a height grid cell by cell and places each
    /// crossing of the level on the map through the grid's bounds (GridExtensions).
    /// </summary>
    public class ContourTests
    {
        /// <summary>A slope rising one metre per metre eastwards: 11 x 11 samples over 0..10 m, z = x.</summary>
        private static ElevationGrid EastwardSlope()
        {
            var heights = new float[11, 11];
            for (int row = 0; row < 11; row++)
            {
                for (int column = 0; column < 11; column++)
                {
                    heights[row, column] = column;
                }
            }
            // Fill height 0 and NaN for no data, as TiledSurfaceCache builds its grids.
            return new ElevationGrid(heights, 0f, float.NaN, new Rectangle2(0d, 0d, 10d, 10d),
                CoordinateSystemAxisX.Easting, CoordinateSystemAxisY.Northing);
        }

        [Fact]
        public void TheContourOfASlopeRunsWhereTheGroundIsAtItsHeight()
        {
            ElevationGrid grid = EastwardSlope();
            var cell = new ContourCell(grid, 2, 5, null, 2.5d);
            var points = new List<Point2D>();

            // Five steps stay inside the grid, so no neighbouring tile is asked for.
            for (int step = 0; step < 5; step++)
            {
                var next = cell.TraceNext(null);
                points.Add(next.Item1);
                cell = next.Item2;
            }

            // The 2.5 m line lies at x = 2.5 m and runs south, one cell per step.
            for (int step = 0; step < 5; step++)
            {
                Assert.Equal(2.5d, points[step].X, 9);
                Assert.Equal(5d - step, points[step].Y, 9);
            }
            Assert.Equal(0, cell.Row());
            Assert.Equal(2, cell.Edge());
        }

        [Fact]
        public void ACellTheLevelDoesNotCrossGivesNoPointAndAStartingCellCannotGoBack()
        {
            ElevationGrid grid = EastwardSlope();

            // The cell between x = 2 and 3 m holds no ground at 7.25 m.
            Assert.Null(new ContourCell(grid, 2, 5, null, 7.25d).TraceNext(null));
            // A starting cell was entered through no edge.
            Assert.Null(new ContourCell(grid, 2, 5, null, 2.5d).Advance(null));
        }

        [Fact]
        public void ALevelOnASampleHeightCrossesJustBesideIt()
        {
            // Corners at exactly 3 m are taken 1 mm lower, so the 3 m line passes just east of
            // x = 3 m rather than through the samples.
            var next = new ContourCell(EastwardSlope(), 3, 5, null, 3d).TraceNext(null);

            Assert.InRange(next.Item1.X, 3.0005d, 3.0015d);
            Assert.Null(new ContourCell(EastwardSlope(), 2, 5, null, 3d).TraceNext(null));
        }
    }
}
