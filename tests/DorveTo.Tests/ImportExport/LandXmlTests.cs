using System;
using System.IO;
using DorveTo.Core.Engine.Logic.Impl.LandXML;
using Xunit;

namespace DorveTo.Tests.ImportExport
{
    /// <summary>LandXML surfaces (job 12): the reader that the LandXML importer runs, on a file the test writes.</summary>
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
        public void ReadsSurfacePointsFacesAndControlPoints()
        {
            string path = Path.Combine(folder, "ground.xml");
            File.WriteAllText(path, Surface);

            LandXML landXml = LandXmlReader.Read(path);

            Assert.Equal("32633", landXml.CoordinateSystem.EpsgCode);
            Surface surface = Assert.Single(landXml.Surfaces.Surface);
            Assert.Equal("Ground", surface.Name);
            Assert.Equal(new[] { "1", "2", "3" }, surface.Definition.Pnts.Points.ConvertAll(p => p.Id));
            Assert.Equal("1 2 3", Assert.Single(surface.Definition.Faces.F).Text);
            Assert.Equal("5000 1000 10 5010 1000 12", Assert.Single(surface.SourceData.Breaklines.Breakline).PntList3D);
            CgPoints control = Assert.Single(landXml.CgPoints);
            Assert.Equal("1", control.CgPoint[1].PntRef);
            Assert.Equal("BM", control.CgPoint[0].Code);
            Curve curve = Assert.Single(Assert.Single(landXml.PlanFeatures.PlanFeature).CoordGeom.Curve);
            Assert.Equal("5000 1005", curve.Center.Text);
        }

        [Fact]
        public void MalformedFileThrows()
        {
            string path = Path.Combine(folder, "broken.xml");
            File.WriteAllText(path, "<LandXML><Surfaces>");

            Assert.ThrowsAny<InvalidOperationException>(() => LandXmlReader.Read(path));
        }
    }
}
