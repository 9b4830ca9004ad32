using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Property;
using DorveTo.Core.Common.Toolkit.Color;
using DorveTo.Tests.ModelB;
using DorveTo.Tests.Views;
using Unity;
using Xunit;

namespace DorveTo.Tests.Geometry
{
    /// <summary>
    /// Job 36 (cut/fill map). CutFillExtractionTask measures a region as the difference of the
    /// reference and the current terrain (TerrainSurfaceFactory.Merge), summed by
    /// TileStatsCalculator; a reference TIN is first widened past its edge by BoundaryExtractor on
    /// OpenCvSharp, and the regions are the map's outline split along the contours of the
    /// difference. Positive differences (the reference above the ground) are fill, counted in the
    /// statistics' tolerance (a record's X); negative ones cut.
    /// </summary>
    public class CutFillTests
    {
        private static readonly StepResult GroundAtOneDesignAtThree = VolumeTests.States(VolumeTests.Tin(1d, 1d), VolumeTests.Tin(3d, 3d));

        [Fact]
        public async Task BetweenThePlanesOneAndThreeATenByTenSquareIsTwoHundredFill()
        {
            IPagedSource states = GroundAtOneDesignAtThree;
            var document = new SurveyGridController(null, null);
            IItemResolver2 resolver = new TerrainSurfaceFactory(document, states);
            using (var difference = resolver.Merge(states.GetItemAt(null, 100), states.GetItemAt(1, 100), null))
            {
                Assert.Equal(2d, difference.ComputeValue(new Point2D(5d, 5d)), 6);

                // The outline reaches past the surveyed ground: samples without ground add nothing.
                var beyond = new ReadOnlyPointList(new[] { new Point2D(0d, 0d), new Point2D(20d, 0d), new Point2D(20d, 20d), new Point2D(0d, 20d) });
                foreach (var area in new[] { VolumeTests.Square, beyond })
                {
                    SampleStatistics statistics = await ((IFileDownloader)new TileStatsCalculator(resolver, document)).DownloadFile(area, difference, p => Task.CompletedTask);
                    Assert.Equal(200d, statistics.GetTolerance(), 6);
                    Assert.Equal(0d, statistics.GetMinimum());
                }
            }
        }

        [Fact]
        public void TheCentreOfFillOfACutFillMapIsMarkedAndNoCentreOfCut()
        {
            var map = new CutFillStyleSettings(
                new ItemProperty<ReadOnlyPointList>(PropertyType.ClipPolygon, VolumeTests.Square),
                new ItemProperty<Surface2>(PropertyType.ReferenceTin, null),
                new ItemProperty<int?>(PropertyType.ReferenceStateId, 1));
            var marked = new List<Vector32>();
            var factory = Stub<IItemFactory>.Create(("CreatePointStyle", args => { marked.Add((Vector32)args[5]); return null; }));

            VolumeTests.Scheduler(GroundAtOneDesignAtThree, map, null, factory).Complete().GetAwaiter().GetResult();

            // Halfway between ground and design, over the middle of the square.
            var centre = Assert.Single(marked);
            Assert.Equal(5d, centre.X, 1);
            Assert.Equal(5d, centre.Y, 1);
            Assert.Equal(2d, centre.Z, 6);
        }

        [X64Fact]
        public async Task OverAReferenceWithAMoundAndAPitTheMapOutlinesOneFillAndOneCutRegion()
        {
            // Ground flat at 10 m over 20 x 10; the reference TIN holds a mound 2 m high over the
            // square 2..8 x 2..8 and a pit 2 m deep over 12..18 x 2..8, flat at 10 m elsewhere.
            var outline = new ReadOnlyPointList(new[] { new Point2D(0d, 0d), new Point2D(20d, 0d), new Point2D(20d, 10d), new Point2D(0d, 10d) });
            var flat = new List<Vector32> { new Vector32(0d, 0d, 10d), new Vector32(20d, 0d, 10d), new Vector32(20d, 10d, 10d), new Vector32(0d, 10d, 10d) };
            var reference = new List<Vector32>(flat) { new Vector32(10d, 0d, 10d), new Vector32(10d, 10d, 10d) };
            foreach (var (x, z) in new[] { (5d, 12d), (15d, 8d) })
            {
                reference.AddRange(new[] { new Vector32(x - 3d, 2d, 10d), new Vector32(x + 3d, 2d, 10d), new Vector32(x + 3d, 8d, 10d), new Vector32(x - 3d, 8d, 10d), new Vector32(x, 5d, z) });
            }
            var states = VolumeTests.States(ContourBuilder.BuildShape(flat), ContourBuilder.BuildShape(flat));
            var document = new SurveyGridController(null, null);
            IItemResolver2 resolver = new TerrainSurfaceFactory(document, states);
            var map = new CutFillStyleSettings(
                new ItemProperty<ReadOnlyPointList>(PropertyType.ClipPolygon, outline),
                new ItemProperty<Surface2>(PropertyType.ReferenceTin, ContourBuilder.BuildShape(reference)),
                new ItemProperty<int?>(PropertyType.ReferenceStateId, null),
                new ItemProperty<double>(PropertyType.MinCutDifference, -0.1d),
                new ItemProperty<double>(PropertyType.MinFillDifference, 0.1d),
                new ItemProperty<float>(PropertyType.ImageTransparency, 0.5f),
                new ItemProperty<Color>(PropertyType.MinCutColor, Colors.Red),
                new ItemProperty<Color>(PropertyType.MaxCutColor, Colors.Red),
                new ItemProperty<Color>(PropertyType.MinFillColor, Colors.Blue),
                new ItemProperty<Color>(PropertyType.MaxFillColor, Colors.Blue),
                new ItemProperty<double>(PropertyType.SpotHeightSpacing, 0d));
            // The start's registrar maps IGeometryTransformer to BoundaryExtractor.
            ITypeRegistry registry = new UnityServiceRegistry(new UnityContainer());
            GenericInvoker.Dispatch(registry);
            var regions = new List<ReadOnlyPointList>();
            var factory = Stub<IItemFactory>.Create(("CreateContourLabel", a => { regions.Add((ReadOnlyPointList)a[6]); return null; }));
            var task = new CutFillExtractionTask(Stub<IListSelection>.Create(), new MapToolHarness().Locator,
                registry.Resolve<IGeometryTransformer>(), new UnitSetTracker(Stub<IDocumentModel>.Create()), resolver,
                Stub<DrawingStyle>.Create(), Stub<IFileDialogService>.Create(), Stub<IProjectItemNamer>.Create(), Stub<IObservableList>.Create(),
                Stub<IProgressDialogService>.Create(("LoadAdditionalContent", _ => Task.FromResult(Stub<IProgressReporter>.Create(
                    ("OnStartAsync", __ => (Func<double, Task>)(p => Task.CompletedTask)))))),
                factory, Stub<IStatisticsProvider>.Create(), states, Stub<IEventStreamProvider>.Create(),
                new TileStatsCalculator(resolver, document), map);

            // A click on the mound, one between the two where nothing differs, one in the pit.
            foreach (var click in new[] { new Point2D(5d, 5d), new Point2D(10d, 5d), new Point2D(15d, 5d) })
            {
                await (Task)typeof(CutFillExtractionTask).GetMethod("ExtractAt", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(task, new object[] { click });
            }

            // Each outline runs where the difference passes 0.1 m: 0.15 m inside its square.
            Assert.Equal(2, regions.Count);
            foreach (var (region, x) in new[] { (regions[0], 5d), (regions[1], 15d) })
            {
                Rectangle2 bounds = GeometryExtensions5.ToShape(region);
                Assert.Equal(x - 2.85d, bounds.GetMinX(), 0.2);
                Assert.Equal(x + 2.85d, bounds.GetMaxX(), 0.2);
                Assert.Equal(2.15d, bounds.GetMinY(), 0.2);
                Assert.Equal(7.85d, bounds.GetMaxY(), 0.2);
            }
        }
    }

    /// <summary>
    /// A fact that runs OpenCvSharp's native library, which is served for x64 alone
    /// (OpenCvSharp4.official.runtime.linux-x64).
    /// </summary>
    public sealed class X64FactAttribute : FactAttribute
    {
        public X64FactAttribute()
        {
            if (RuntimeInformation.ProcessArchitecture != Architecture.X64)
            {
                Skip = "OpenCvSharp4 serves no native runtime for " + RuntimeInformation.ProcessArchitecture + ": BoundaryExtractor can't run here";
            }
        }
    }
}
