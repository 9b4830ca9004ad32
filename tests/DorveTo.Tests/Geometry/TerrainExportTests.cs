using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Export;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Facade;
using DorveTo.Tests.ModelB;
using OSGeo.GDAL;
using Xunit;

namespace DorveTo.Tests.Geometry
{
    /// <summary>
    /// Job 45 (terrain elevation export) through TerrainExportService on the program's raster
    /// factory (RasterCache, GDAL stand-in over LibTiff). The step after writing, RasterValidator's
    /// check of the file, starts gdalinfo (the stubs/gdalinfo stand-in) beside the program.
    /// </summary>
    public class TerrainExportTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "dorveto-terrain-export-" + Guid.NewGuid().ToString("N"));

        public TerrainExportTests() => Directory.CreateDirectory(folder);

        public void Dispose() => Directory.Delete(folder, true);

        [Fact]
        public async Task ASlopeInsideABoundaryIsExportedAsAGeoTiffOfItsHeights()
        {
            string path = Path.Combine(folder, "slope.tif");
            var reported = new List<double>();
            var reporter = Stub<IProgressReporter>.Create(("OnStartAsync", _ => (Func<double, Task>)(p => { reported.Add(p); return Task.CompletedTask; })));

            await Service(path, reporter, new RasterCache(new CoordinateSystemCatalog2(null))).ExportElevation(TerrainElevationExportFormat.Tif);

            // The tiles fill the bar to 0.9; the check's last tenth follows gdalinfo's progress marks,
            // the last one read being "90..." (97.5%).
            Assert.Equal(0.9975, reported.Max(), 9);
            using (Dataset dataset = Gdal.Open(path, Access.GA_ReadOnly))
            {
                // 6 x 6 cells of 1 m, north up from (2, 8).
                double[] transform = DatasetExtensions.GetGeoTransform(dataset);
                Assert.Equal(new[] { 2d, 1, 0, 8, 0, -1 }, transform.Select(v => Math.Round(v, 9)));
                var cells = new float[36];
                dataset.ReadRaster(0, 0, 6, 6, cells, 6, 6, 1, new[] { 1 }, 0, 0, 0, null);
                // Inside the boundary a cell holds the ground's height, x; outside it, no-data. The
                // south row lies wholly inside; the north row leaves the triangle at its east end.
                Assert.Equal(new float[] { 2, 3, 4, 5, 6, 7 }, cells.Skip(30));
                Assert.Equal(2f, cells[0]);
                Assert.Equal(-99999f, cells[5]);
            }
        }

        [Fact]
        public async Task CancellingWhileTilesAreWrittenDisposesTheWriter()
        {
            var disposed = false;
            var writer = Stub<IProjectSession>.Create(("Dispose", _ => { disposed = true; return null; }));
            var rasters = Stub<ICoordinateSystemFactory2>.Create(("CreateProjection", _ => writer));
            // The user cancels the progress dialog at the first tile.
            var reporter = Stub<IProgressReporter>.Create(("OnStartAsync", _ => (Func<double, Task>)(p => Task.FromCanceled(new CancellationToken(true)))));

            await Service(Path.Combine(folder, "cancelled.tif"), reporter, rasters).ExportElevation(TerrainElevationExportFormat.Tif);

            Assert.True(disposed);
        }

        private static IExportService2 Service(string path, IProgressReporter reporter, ICoordinateSystemFactory2 rasters)
        {
            // The ground rises 1 m per metre eastwards (z = x) over the 10 x 10 square.
            var states = VolumeTests.States(ContourBuilder.BuildShape(new List<Vector32>
            {
                new Vector32(0d, 0d, 0d), new Vector32(10d, 0d, 10d), new Vector32(10d, 10d, 10d), new Vector32(0d, 10d, 0d),
                new Vector32(5d, 5d, 5d),
            }), VolumeTests.Tin(0d, 0d));
            // A shown point set of 100 points over 100 m² gives 1 m cells.
            var shown = VolumeTests.Square.Zip(VolumeTests.Square.Skip(1).Append(VolumeTests.Square[0]), (a, b) => (a, b))
                .SelectMany(edge => Enumerable.Range(0, 25).Select(i => new Point2D(edge.a.X + (edge.b.X - edge.a.X) * i / 25d, edge.a.Y + (edge.b.Y - edge.a.Y) * i / 25d)));
            var model = Stub<IDocumentModel2>.Create(("get_IsVisible", _ => true), ("GetGeometry", _ => new ReadOnlyPointList(shown.ToArray())));
            // The boundary to export: the triangle (2, 2), (8, 2), (2, 8).
            var boundary = Stub<IStrokeStyleProvider>.Create(("GetStrokeStyle", _ => GeometryExtensions5.BuildRing(new[]
            {
                new Vector32(2d, 2d, 0d), new Vector32(8d, 2d, 0d), new Vector32(2d, 8d, 0d),
            })));
            var data = Stub<IDataProvider>.Create(
                ("GetPoints", _ => new[] { boundary }),
                ("GetGroups", _ => new List<IScalableItem>()),
                ("GetLayers", _ => new List<IAttachable2> { model }));
            return new TerrainExportService(
                Stub<IUnitSettings2>.Create(("GetUnitSetOrDefault", _ => MeasurementSystemFacade.GetDefaultUnitSet(MeasurementSystem.Metric))),
                Stub<IExportFormatSelector>.Create(),
                Stub<IInputModeGuard>.Create(("CanEnterMode", _ => Task.FromResult(true))),
                Stub<IDrawingStateSource>.Create(),
                new RasterValidator(Stub<ITextSetting>.Create(), rasters),
                Stub<ITextService>.Create(("Apply", _ => Task.FromResult(path))),
                states,
                Stub<IJobSource>.Create(),
                rasters,
                Stub<IBrowserInfo>.Create(),
                data,
                Stub<ICollectionQuery>.Create(),
                Stub<IProgressDialogService>.Create(("LoadAdditionalContent", _ => Task.FromResult(reporter))),
                Stub<IFileDialogService>.Create(),
                Stub<IAsyncNameChecker>.Create(),
                Stub<IHorizontalSystemProvider>.Create(),
                Stub<IToastPresenter>.Create());
        }
    }
}
