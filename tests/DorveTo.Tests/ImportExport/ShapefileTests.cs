using System;
using System.IO;
using System.Linq;
using OSGeo.OGR;
using Xunit;

namespace DorveTo.Tests.ImportExport
{
    /// <summary>Shapefiles (jobs 14 and 41): what ShapefileExporter writes, OgrFeatureReader reads back.</summary>
    public class ShapefileTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "dorveto-shp-" + Guid.NewGuid().ToString("N"));

        public ShapefileTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void WrittenPointsAreReadBackWithTheirHeights()
        {
            string path = Path.Combine(folder, "points.shp");
            IDrawingWriter writer = new ShapefileExporter(path, ExportKind.Point, string.Empty);
            writer.WritePoint(new Vector32(500010, 5200020, 101.5), "Survey", null, "GNSS");
            writer.WritePoint(new Vector32(500030, 5200040, 99.25), "Survey", null, "GNSS");
            writer.Clear();

            ImportResult result;
            using (DataSource dataSource = Ogr.Open(path, 0))
            {
                result = OgrFeatureReader.ReadLayers(dataSource, (wkt, epsg) => null);
            }

            Assert.Null(result.ValidationMessage);
            Assert.Equal(new[] { new Vector32(500010, 5200020, 101.5), new Vector32(500030, 5200040, 99.25) },
                result.GetItems().Cast<PointFeature>().Select(p => p.GetPosition()));
        }

        [Fact]
        public void NothingWrittenLeavesNoFile()
        {
            string path = Path.Combine(folder, "empty.shp");
            IDrawingWriter writer = new ShapefileExporter(path, ExportKind.Point, string.Empty);

            writer.Clear();

            Assert.False(File.Exists(path));
        }
    }
}
