using System.Collections.Generic;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.ToastNotification;
using Xunit;

namespace DorveTo.Tests.ModelB
{
    /// <summary>
    /// Point grids (PointGridRunner): a grid is made inside the selected boundaries; with none
    /// selected the user is told so and no progress dialog opens.
    /// </summary>
    public class PointGridTests
    {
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
