using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DorveTo.Core.Engine.Logic.Impl.LandXML;
using Xunit;

namespace DorveTo.Tests.ImportExport
{
    /// <summary>LandXML surfaces (job 12): the LandXML importer on a file the test writes.</summary>
    public class LandXmlTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "dorveto-landxml-" + Guid.NewGuid().ToString("N"));

        public LandXmlTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        internal const string Surface = @"<?xml version=""1.0"" encoding=""UTF-8""?>
<LandXML xmlns=""http://www.landxml.org/schema/LandXML-1.2"" version=""1.2"">
  <Units><Metric linearUnit=""meter"" areaUnit=""squareMeter"" volumeUnit=""cubicMeter""/></Units>
  <CoordinateSystem epsgCode=""32633""/>
  <CgPoints name=""Control"">
    <CgPoint name=""1"" code=""BM"">5000.0 1000.0 12.5</CgPoint>
    <CgPoint name=""2"" pntRef=""1""/>
  </CgPoints>
  <Surfaces>
    <Surface name=""Ground"" desc="""">
      <Definition surfType=""TIN"">
        <Pnts>
          <P id=""1"">5000.0 1000.0 10.0</P>
          <P id=""2"">5000.0 1010.0 11.0</P>
          <P id=""3"">5010.0 1000.0 12.0</P>
        </Pnts>
        <Faces><F>1 2 3</F></Faces>
      </Definition>
      <SourceData>
        <Breaklines><Breakline desc=""Edge""><PntList3D>5000 1000 10 5010 1000 12</PntList3D></Breakline></Breaklines>
      </SourceData>
    </Surface>
  </Surfaces>
  <PlanFeatures>
    <PlanFeature name=""Kerb"">
      <CoordGeom>
        <Curve rot=""cw""><Start>5000 1000</Start><Center>5000 1005</Center><End>5000 1010</End></Curve>
      </CoordGeom>
    </PlanFeature>
  </PlanFeatures>
</LandXML>";

        [Fact]
        public void ImportsSurfaceBreaklineControlPointsAndCurve()
        {
            string path = Path.Combine(folder, "ground.xml");
            File.WriteAllText(path, Surface);
            string wkt = "unset";
            int? epsg = null;

            ImportResult result = ((ICoordinateSystemResolver)new LandXmlImporter()).Import(path, (w, e) => { wkt = w; epsg = e; return null; });

            Assert.Null(result.ValidationMessage);
            Assert.Null(wkt);
            Assert.Equal(32633, epsg);
            List<DrawableItem> items = result.GetItems();
            MeshShape surface = Assert.Single(items.OfType<MeshShape>());
            Assert.Equal("Ground", surface.GetTitle());
            Assert.Equal(3, surface.GetMesh().Vertices.Count);
            Assert.Single(surface.GetMesh().Triangles);
            // LandXML writes northing first: "5010 1000 12" is X 1000, Y 5010.
            Assert.Contains(surface.GetMesh().Vertices, v => v.X == 1000 && v.Y == 5010 && v.Z == 12);
            Polyline3DFeature[] lines = items.OfType<Polyline3DFeature>().ToArray();
            Polyline3DFeature breakline = Assert.Single(lines, l => l.GetTitle() == "Edge");
            Assert.Equal(2, breakline.GetPoints().Count);
            // The control point and the one that refers to it, both named by the first one's code.
            PointFeature[] points = items.OfType<PointFeature>().ToArray();
            Assert.Equal(2, points.Length);
            Assert.All(points, p => Assert.Equal(12.5, p.GetPosition().Z));
            // The kerb: a clockwise half circle about its centre (1005, 5000) from (1000, 5000) to
            // (1010, 5000), so it passes north of the centre, 5 from it all along.
            Polyline3DFeature kerb = Assert.Single(lines, l => l.GetTitle() == "Kerb");
            List<Vector32> arc = kerb.GetPoints();
            Assert.True(arc.Count > 2);
            Assert.Equal(1000, arc[0].X, 6);
            Assert.Equal(1010, arc[arc.Count - 1].X, 6);
            Assert.All(arc, p => Assert.Equal(5, Math.Sqrt((p.X - 1005) * (p.X - 1005) + (p.Y - 5000) * (p.Y - 5000)), 6));
            Assert.True(arc[arc.Count / 2].Y > 5004);
        }

        [Fact]
        public void MalformedFileGivesTheCannotOpenMessageAndNoItems()
        {
            string path = Path.Combine(folder, "broken.xml");
            File.WriteAllText(path, "<LandXML><Surfaces>");

            ImportResult result = ((ICoordinateSystemResolver)new LandXmlImporter()).Import(path, (w, e) => null);

            Assert.NotNull(result.ValidationMessage);
            Assert.Empty(result.GetItems());
        }

        [Fact]
        public void AMissingFileIsNotValidAndIsNotCreated()
        {
            string path = Path.Combine(folder, "missing.xml");

            Assert.False(((IStringValidator)new LandXmlImporter()).Validate(path));
            Assert.False(File.Exists(path));
        }
    }
}
