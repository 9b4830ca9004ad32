using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using netDxf.Header;
using Xunit;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;

namespace DorveTo.Tests.ImportExport
{
    /// <summary>DXF out and in (jobs 14 and 41): what DxfExporter writes, DxfShapeImporter reads back.</summary>
    public class DxfTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "dorveto-dxf-" + Guid.NewGuid().ToString("N"));

        public DxfTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private static ImportResult Import(string path) =>
            ((ICoordinateSystemResolver)new DxfShapeImporter()).Import(path, (wkt, epsg) => null);

        [Fact]
        public void WrittenSurveyIsReadBackOnItsLayers()
        {
            string path = Path.Combine(folder, "survey.dxf");
            IDrawingSurface drawing = new DxfExporter(DxfVersion.AutoCad2013, LengthUnit.Meter);
            drawing.DrawKflMarker(new Vector32(100, 200, 5), Color.FromRgb(255, 0, 0), "Points");
            drawing.DrawHpuLine(new ItemList(new[] { new Vector32(0, 0, 1), new Vector32(10, 0, 2), new Vector32(10, 10, 3) }),
                Color.FromRgb(0, 0, 255), LineThickness.Normal, "Kerb", true);
            drawing.DrawLabel(path);

            ImportResult result = Import(path);

            Assert.Null(result.ValidationMessage);
            List<DrawableItem> items = result.GetItems();
            PointFeature point = Assert.Single(items.OfType<PointFeature>());
            Assert.Equal("Points", ((DrawableItem)point).GetLayer());
            Assert.Equal(new Vector32(100, 200, 5), point.GetPosition());
            Polyline3DFeature line = Assert.Single(items.OfType<Polyline3DFeature>());
            Assert.Equal("Kerb", ((DrawableItem)line).GetLayer());
            // Closed: the first vertex comes again at the end.
            Assert.Equal(new[] { new Vector32(0, 0, 1), new Vector32(10, 0, 2), new Vector32(10, 10, 3), new Vector32(0, 0, 1) }, line.GetPoints());
        }

        [Fact]
        public void AFourCornerMeshFaceIsReadAsTwoTriangles()
        {
            string path = Path.Combine(folder, "mesh.dxf");
            var document = new netDxf.DxfDocument(DxfVersion.AutoCad2013);
            document.AddEntity(new netDxf.Entities.Mesh(
                new[] { new netDxf.Vector3(0, 0, 1), new netDxf.Vector3(10, 0, 2), new netDxf.Vector3(10, 10, 3), new netDxf.Vector3(0, 10, 4) },
                new[] { new[] { 0, 1, 2, 3 } }));
            document.Save(path);

            ImportResult result = Import(path);

            MeshShape surface = Assert.Single(result.GetItems().OfType<MeshShape>());
            Assert.Equal(2, surface.GetMesh().Triangles.Count);
        }

        [Fact]
        public void EmptyDrawingIsNotSaved()
        {
            IDrawingSurface drawing = new DxfExporter(DxfVersion.AutoCad2013, LengthUnit.Meter);

            Assert.Throws<InvalidOperationException>(() => drawing.DrawLabel(Path.Combine(folder, "empty.dxf")));
        }

        [Fact]
        public void UnitWithoutADxfMappingIsRefused()
        {
            Assert.Throws<ArgumentOutOfRangeException>(() => new DxfExporter(DxfVersion.AutoCad2013, LengthUnit.Kilometer));
        }

        [Fact]
        public void UnreadableFileGivesTheCannotOpenMessage()
        {
            string path = Path.Combine(folder, "broken.dxf");
            File.WriteAllText(path, "0\nSECTION\n2\nENTITIES\n0\nLINE\n10\nnot a number\n");

            ImportResult result = Import(path);

            Assert.Equal("Cad.Read.001", result.ValidationMessage.ErrorCode);
            Assert.Empty(result.GetItems());
        }
    }
}
