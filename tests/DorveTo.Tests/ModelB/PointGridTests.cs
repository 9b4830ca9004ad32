using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.ToastNotification;
using Xunit;

namespace DorveTo.Tests.ModelB
{
    /// <summary>
    /// Point grids (PointGridRunner): a grid is made inside the selected boundaries; with none
    /// selected the user is told so and no progress dialog opens.
    /// </summary>
    [Collection("SchedulerBridge")]
    public class PointGridTests
    {
        [Fact]
        public async Task GridPointsTakeTheTerrainHeightInOneCollection()
        {
            // The grid layout itself is hidden logic (PathSampler runs it through ResourceLoader):
            // the layout is handed in, the runner puts each grid point on the terrain.
            var grid = new[] { new Point2D(1, 1), new Point2D(6, 1), new Point2D(1, 6), new Point2D(6, 6) };
            var square = new ItemSequence(new[] { new Vector32(0, 0, 0), new Vector32(10, 0, 0), new Vector32(10, 10, 0), new Vector32(0, 10, 0) });
            IReadOnlyCollection<Vector32> made = null;
            SchedulerBridge.SetHost(Stub<ITaskScheduling>.Create(("RunBackground", args => { ((Action)args[0])(); return Task.CompletedTask; })));
            var terrain = Stub<IMeasurementSource>.Create(("GetCoordinateWithValue", args => new Vector32((double)args[0], (double)args[1], 7)));
            var progress = Stub<IProgressReporter>.Create(("OnStartAsync", args => (Func<double, Task>)(share => Task.CompletedTask)));
            IEnumValueProvider grids = new PointGridRunner(
                Stub<ICurrentValueSource>.Create(), Stub<IUnitSettings2>.Create(("LengthToCore", args => args[0])), Stub<IInputModeGuard>.Create(("CanEnterMode", args => Task.FromResult(true))),
                Stub<IPagedSource>.Create(("GetItemAt", args => terrain)), Stub<IListSelection>.Create(), null, null, Stub<IProjectItemNamer>.Create(), null, Stub<IObservableList>.Create(), null,
                Stub<IProgressDialogService>.Create(("LoadAdditionalContent", args => Task.FromResult(progress))),
                Stub<IDataProvider>.Create(("GetPoints2", args => new[] { Stub<IStrokeStyleProvider>.Create(("GetStrokeStyle", args2 => square)) })), null,
                Stub<IGridCalculator>.Create(("GetRotatedPath", args => grid)), Stub<IToastPresenter>.Create(),
                Stub<IEntityFactory>.Create(("CreateCollection", args => { made = (IReadOnlyCollection<Vector32>)args[0]; return null; })));

            await grids.SetEnumBounds(PointGridKind.Rectangular, 5, 0, 0, 0);

            Assert.Equal(grid.Select(point => new Vector32(point.X, point.Y, 7)), made);
        }

        [Fact]
        public async Task NoBoundarySelectedGivesAFailureToast()
        {
            var toasts = new List<ToastNotificationType>();
            var dialogOpened = false;
            IEnumValueProvider grids = new PointGridRunner(
                Stub<ICurrentValueSource>.Create(), Stub<IUnitSettings2>.Create(), Stub<IInputModeGuard>.Create(("CanEnterMode", args => Task.FromResult(true))),
                null, null, null, null, null, null, Stub<IObservableList>.Create(), null,
                Stub<IProgressDialogService>.Create(("LoadAdditionalContent", args => { dialogOpened = true; return Task.FromResult<IProgressReporter>(null); })),
                Stub<IDataProvider>.Create(("GetPoints2", args => new IStrokeStyleProvider[0])), null, new PathSampler(),
                Stub<IToastPresenter>.Create(("ShowToastAsync", args => { toasts.Add((ToastNotificationType)args[0]); return Task.CompletedTask; })), null);

            await grids.SetEnumBounds(PointGridKind.Rectangular, 5, 0, 0, 0);

            Assert.Equal(new[] { ToastNotificationType.Failure }, toasts);
            Assert.False(dialogOpened);
        }
    }
}
