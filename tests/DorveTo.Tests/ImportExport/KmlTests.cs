using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using Xunit;

namespace DorveTo.Tests.ImportExport
{
    /// <summary>KML (job 15): KmlFileImporter on a file the test writes, its items in the default system that the coordinate system service gives (WGS 84 here).</summary>
    public class KmlTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "dorveto-kml-" + Guid.NewGuid().ToString("N"));

        public KmlTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private ImportResult Import(string text)
        {
            string path = Path.Combine(folder, "site.kml");
            File.WriteAllText(path, text);
            var importer = new KmlFileImporter(Wgs84Service.Create());
            return ((ICoordinateSystemResolver)importer).Import(path, (wkt, epsg) => null);
        }

        [Fact]
        public void ReadsPlacemarksOfAFolder()
        {
            ImportResult result = Import(@"<?xml version=""1.0"" encoding=""UTF-8""?>
<kml xmlns=""http://www.opengis.net/kml/2.2""><Document>
  <Folder><name>Survey</name>
    <Placemark><name>Pole</name><Point><coordinates>13.4,52.5,34.5</coordinates></Point></Placemark>
    <Placemark><name>Fence</name><LineString><coordinates>13.4,52.5,30 13.5,52.5,31</coordinates></LineString></Placemark>
    <Placemark><name>Track</name><LineString><coordinates>13.4,52.5 13.5,52.6</coordinates></LineString></Placemark>
  </Folder>
</Document></kml>");

            Assert.Null(result.ValidationMessage);
            List<DrawableItem> items = result.GetItems();
            Assert.Equal(3, items.Count);
            Assert.All(items, item => Assert.Equal("Survey", item.GetLayer()));
            Assert.All(items, item => Assert.Equal(4326, item.GetCoordinateSystem().HorizontalCs.Epsg));
            PointFeature pole = Assert.Single(items.OfType<PointFeature>());
            Assert.Equal("Pole", pole.GetTitle());
            Assert.Equal(new Vector32(13.4, 52.5, 34.5), pole.GetPosition());
            Polyline3DFeature fence = Assert.Single(items.OfType<Polyline3DFeature>());
            Assert.Equal(new[] { 30.0, 31.0 }, fence.GetPoints().Select(p => p.Z));
            // A line without heights comes in flat.
            Assert.Equal("Track", Assert.Single(items.OfType<PolygonShape>()).GetTitle());
        }

        [Fact]
        public void MalformedFileGivesTheCannotOpenMessage()
        {
            ImportResult result = Import("<kml><Document><Placemark>");

            Assert.NotNull(result.ValidationMessage);
            Assert.Empty(result.GetItems());
        }
    }

    /// <summary>The one call of the coordinate system service that the KML importer makes: the default system, WGS 84.</summary>
    public class Wgs84Service : DispatchProxy
    {
        internal static ICoordinateSystemService Create() => Create<ICoordinateSystemService, Wgs84Service>();

        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            Assert.Equal(nameof(ICoordinateSystemService.GetDefaultHorizontalSystem), targetMethod.Name);
            var reference = new OSGeo.OSR.SpatialReference(string.Empty);
            reference.ImportFromEPSG(4326);
            reference.ExportToWkt(out string wkt, null);
            return new HorizontalCoordinateSystem(wkt, MeasurementSystem.Metric, 4326, HorizontalCoordinateSystemType.Geographic, "WGS 84", null, null,
                CoordinateSystemAxisX.Easting, CoordinateSystemAxisY.Northing);
        }
    }
}
