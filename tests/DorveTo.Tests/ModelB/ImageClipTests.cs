using System.Collections.Generic;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using Xunit;

namespace DorveTo.Tests.ModelB
{
    /// <summary>
    /// Clip image (job 33): SurfaceStyleViewModel clips the images and terrains to the one boundary
    /// of the project (stockpiles and other measured areas stay whole) and unclips them again; with
    /// no boundary or several, the user is told and nothing is clipped.
    /// </summary>
    public class ImageClipTests
    {
        [Fact]
        public async Task ImagesAreClippedToTheOneBoundaryAndUnclippedAgain()
        {
            var boundary = Stub<IStrokeStyleProvider>.Create(("GetStrokeStyle", _ => new ItemSequence(new[]
                { new Vector32(0, 0, 0), new Vector32(10, 0, 0), new Vector32(10, 10, 0), new Vector32(0, 10, 0) })));
            var image = Stub<IColorLayer>.Create();
            var pile = Stub<IScopedItem>.Create();
            var items = new List<IPropertyProvider> { boundary, image, pile };
            var clips = new List<(object Item, ReadOnlyPointList Area)>();
            var toasts = 0;
            IDisplaySettingsWriter images = new SurfaceStyleViewModel(
                Stub<IUnitSettings2>.Create(("GetUnitSet", _ => (UnitSet?)MeasurementSystemFacade.GetDefaultUnitSet(MeasurementSystem.Metric))),
                Stub<IObservableList>.Create(),
                Stub<IStyleWriter>.Create(("SetAnchorPoint", a => { clips.Add((a[0], (ReadOnlyPointList)a[1])); return null; })),
                Stub<IItemCollection3>.Create(("GetBaseItems", _ => items)), Stub<IStatisticsProvider>.Create(),
                Stub<IToastPresenter>.Create(("ShowToastAsync", _ => { toasts++; return Task.CompletedTask; })));

            await images.Refresh();
            var clip = Assert.Single(clips);
            Assert.Same(image, clip.Item);
            Assert.Equal(4, clip.Area.Count);
            Assert.Contains(new Point2D(10, 10), clip.Area);

            clips.Clear();
            await images.Reload();
            Assert.Equal((image, (ReadOnlyPointList)null), Assert.Single(clips));

            clips.Clear();
            items.Add(boundary);
            await images.Refresh();
            Assert.Empty(clips);
            Assert.Equal(1, toasts);
        }
    }
}
