using System.Collections.Generic;
using System.Linq;
using DorveTo.Core.Common.Domain.ViewportMode;
using DorveTo.Core.Engine.Domain.Navigation;
using DorveTo.Tests.ModelB;
using Xunit;

namespace DorveTo.Tests.Views
{
    /// <summary>
    /// Job 57 (fly-through): the navigation service flies the camera through the stored positions
    /// in their numbered order, from the selected one, at the speed in feet, in the 3D view.
    /// </summary>
    public class FlyThroughTests
    {
        [Fact]
        public void TheFlightGoesThroughTheNumberedPositionsFromTheSelectedOne()
        {
            var first = new Position(new Vector32(0d, 0d, 10d), Quaternion.Default2);
            var second = new Position(new Vector32(50d, 0d, 10d), Quaternion.Default2);
            var third = new Position(new Vector32(50d, 50d, 10d), Quaternion.Default2);
            var selected = Stored(third, 3);
            var stored = new List<PositionItem> { selected, Stored(first, 1), Stored(second, 2) };
            object[] path = null;
            var modes = new List<ViewportMode>();

            IPlaybackController service = new HomePositionController(
                Stub<IUnitSettings2>.Create(("VelocityToCore", a => (double)a[0] * 3d)), Stub<IItemReceiver>.Create(),
                Stub<IFlightController>.Create(("SetPath", a => path = a)), Stub<IFlagSource3>.Create(),
                Stub<IDocumentModel>.Create(), Stub<IListSelection>.Create(), Stub<IFileDialogService>.Create(),
                Stub<IProjectItemNamer>.Create(), Stub<IPositionProvider>.Create(), Stub<IItemFactory>.Create(),
                Stub<IIdConverter>.Create(),
                Stub<IItemCollection3>.Create(("ContainsBaseItem", a => a[0] == selected)),
                Stub<ICollectionQuery>.Create(("GetItemsOrDefault", _ => stored)),
                Stub<IEventStreamProvider>.Create(), Stub<IToastPresenter>.Create(),
                Stub<IViewportService>.Create(("SetViewportMode", a => { modes.Add((ViewportMode)a[0]); return null; })));

            service.SeekAsync(20d, true).Wait();

            Assert.Equal(new[] { first, second, third }, ((IReadOnlyList<Position>)path[0]).ToArray());
            Assert.Equal(2, path[1]);
            Assert.Equal(true, path[2]);
            Assert.Equal(60d, path[3]);
            Assert.Equal(ViewportMode.Mode3D, Assert.Single(modes));
        }

        private static PositionItem Stored(Position position, int number) =>
            Stub<PositionItem>.Create(("get_Position", _ => position), ("GetOrder", _ => (int?)number));
    }
}
