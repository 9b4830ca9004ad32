using System.Collections.Generic;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Property;
using DorveTo.Tests.ModelB;
using Xunit;

namespace DorveTo.Tests.Geometry
{
    /// <summary>
    /// Job 36 (cut/fill map). CutFillExtractionTask measures a region as the difference of the
    /// reference and the current terrain (TerrainSurfaceFactory.Merge), summed by
    /// TileStatsCalculator; its region comes from BoundaryExtractor on OpenCvSharp, whose native
    /// library does not load here, so the difference and its sums are driven as the task joins them.
    /// Positive differences (the reference above the ground) are fill, counted in the statistics'
    /// tolerance (a record's X); negative ones cut.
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
    }
}
