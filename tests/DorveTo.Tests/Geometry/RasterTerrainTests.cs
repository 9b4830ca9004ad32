using System;
using System.IO;
using System.Linq;
using DorveTo.Core.Common.Toolkit.Color;
using OSGeo.GDAL;
using Xunit;

namespace DorveTo.Tests.Geometry
{
    /// <summary>
    /// Raster terrain import (job 16) and terrain image/elevation export (job 45) through RasterCache,
    /// the program's raster factory, on small GeoTIFFs written here (GDAL stand-in over LibTiff).
    /// </summary>
    public class RasterTerrainTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "dorveto-raster-" + Guid.NewGuid().ToString("N"));
        private readonly ICoordinateSystemFactory2 factory = new RasterCache(new CoordinateSystemCatalog2(null));

        public RasterTerrainTests() => Directory.CreateDirectory(folder);

        public void Dispose() => Directory.Delete(folder, true);

        /// <summary>A north-up GeoTIFF with 2 m pixels whose top left corner is (500, 800).</summary>
        private string WriteTiff(string name, int bands, DataType type, double[] transform, Action<Dataset> fill)
        {
            string path = Path.Combine(folder, name);
            using (Dataset dataset = Gdal.GetDriverByName("GTiff").Create(path, 3, 2, bands, type, Array.Empty<string>()))
            {
                dataset.SetGeoTransform(transform);
                fill(dataset);
            }

            return path;
        }

        private static readonly double[] NorthUp = { 500, 2, 0, 800, 0, -2 };

        [Fact]
        public void ElevationRasterIsRecognisedAsATerrainGridWithItsPixelSize()
        {
            string dem = WriteTiff("dem.tif", 1, DataType.GDT_Float32, NorthUp,
                d => d.GetRasterBand(1).WriteRaster(0, 0, 3, 2, new float[] { 10, 11, 12, 13, 14, 15 }, 3, 2, 0, 0));

            // The import asks the factory whether it knows the file, then opens it for its coordinate
            // system (EnsureCoordinateSystem); a file without one leaves the choice to the user.
            Assert.True(factory.IsKnownName(dem));
            Assert.True(factory.TryGetCode(dem, out string message));
            Assert.Equal(string.Empty, message);
            using (IPropertyBag grid = factory.CreateHorizontalSystem(dem, null))
            {
                Assert.IsAssignableFrom<IElevationGrid>(grid);
                Assert.Equal(3, grid.GetWidth());
                Assert.Equal(2, grid.GetHeight());
                Assert.Equal(2d, grid.GetMinimum());
                Assert.Equal(-2d, grid.GetMaximum());
                Assert.Null(((ICoordinateSystemService)new CoordinateSystemCatalog2(null)).GetHorizontalSystem(grid));
            }
        }

        [Fact]
        public void RasterTerrainLayerSkipsNoDataCellsAndTakesTheLowestHeight()
        {
            // 2 x 2 cells of 1 m over (0, 0)-(2, 2); one cell is no-data, the lowest height is 5.
            string dem = Path.Combine(folder, "holes.tif");
            using (Dataset dataset = Gdal.GetDriverByName("GTiff").Create(dem, 2, 2, 1, DataType.GDT_Float32, Array.Empty<string>()))
            {
                dataset.SetGeoTransform(new double[] { 0, 1, 0, 2, 0, -1 });
                dataset.GetRasterBand(1).SetNoDataValue(-9999);
                dataset.GetRasterBand(1).WriteRaster(0, 0, 2, 2, new float[] { -9999, 5, 5, 8 }, 2, 2, 0, 0);
                dataset.GetRasterBand(1).ComputeStatistics(false, out _, out _, out _, out _, null, null);
            }

            // The terrain's cells start unset (-99999); the raster layer fills those it has heights for.
            var cells = new float[,] { { -99999, -99999 }, { -99999, -99999 } };
            var region = new ProjectionGrid(cells, new Func<float, float>[2, 2], -99999f, 0f, new Rectangle2(0, 0, 2, 2), default, default);
            using (IDisposable layer = new ElevationGridInterpolator(factory.CreateCoordinateSystem(dem, null, 0f), null))
            {
                ((IEventSubscriber)layer).Accept(region);
            }

            Assert.Equal(new float[] { -99999, 5, 5, 8 }, cells.Cast<float>().OrderBy(z => z));
            Assert.Equal(1, region.Count());
        }

        [Fact]
        public void ElevationExportWritesTheBlockNorthUpWithItsStatistics()
        {
            string path = Path.Combine(folder, "export.tif");
            // 4 x 2 cells of 1 m over (1000, 2000)-(1004, 2002); the block's first row is its south edge.
            using (IProjectSession session = factory.CreateProjection(4, 2, null, -99999d, path, new Rectangle2(1000, 2000, 1004, 2002), false))
            {
                session.WriteBlock(0, 0, 4, 2, new float[,] { { 1, 2, 3, 4 }, { 5, 6, 7, -99999 } });
                session.Flush();
            }

            using (Dataset dataset = Gdal.Open(path, Access.GA_ReadOnly))
            {
                var cells = new float[8];
                dataset.ReadRaster(0, 0, 4, 2, cells, 4, 2, 1, new[] { 1 }, 0, 0, 0, null);
                Assert.Equal(new float[] { 5, 6, 7, -99999, 1, 2, 3, 4 }, cells);
                Assert.Equal(new[] { 1000d, 1, 0, 2002, 0, -1 }, DatasetExtensions.GetGeoTransform(dataset));
            }

            // The statistics that Flush computes are the grid's range when it is opened again; no-data is left out.
            using (IElevationGrid grid = factory.CreateCoordinateSystem(path, null, 0f))
            {
                Assert.Equal(1d, grid.GetMinValue());
                Assert.Equal(7d, grid.GetMaxValue());
            }
        }

        [Fact]
        public void ImageExportPutsRedGreenAndBlueInBandsOneToThree()
        {
            string path = Path.Combine(folder, "image.tif");
            using (IImageWriter writer = factory.CreateGeographicSystem(2, 1, null, path, new Rectangle2(0, 0, 2, 1), false))
            {
                writer.FillSheet(0, 0, 2, 1, new[,] { { Color.FromRgb(10, 20, 30), Color.FromRgb(40, 50, 60) } });
            }

            using (Dataset dataset = Gdal.Open(path, Access.GA_ReadOnly))
            {
                var cells = new byte[6];
                dataset.ReadRaster(0, 0, 2, 1, cells, 2, 1, 3, null, 0, 0, 0, null);
                Assert.Equal(new byte[] { 10, 40, 20, 50, 30, 60 }, cells);
            }

            // The export's image opens as an image, not as an elevation grid.
            Assert.True(factory.TryGetDisplayName(path, out _));
            Assert.False(factory.TryGetCode(path, out string message));
            Assert.Equal("The specified file uses an image driver.", message);
        }

        [Fact]
        public void RasterWithoutGeoreferencingOrFileIsRefused()
        {
            string plain = WriteTiff("plain.tif", 1, DataType.GDT_Float32, new double[] { 0, 1, 0, 0, 0, 1 }, d => { });

            Assert.False(factory.IsKnownName(plain));
            Assert.False(factory.TryGetCode(plain, out string message));
            Assert.Equal("The specified file does not contain a valid GeoTransform matrix.", message);
            Assert.Null(factory.CreateCoordinateSystem(plain, null, 0f));
            Assert.False(factory.IsKnownName(Path.Combine(folder, "missing.tif")));
        }
    }
}
