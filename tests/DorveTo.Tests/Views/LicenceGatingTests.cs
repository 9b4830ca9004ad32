using System;
using DorveTo.Core.Common.Domain.ApplicationMode;
using DorveTo.Core.Common.Domain.Input;
using DorveTo.Core.WPF.ViewModel.Contract;
using DorveTo.Vs.WPF.ViewModel.Tools;
using Xunit;

namespace DorveTo.Tests.Views
{
    /// <summary>
    /// The licence and the application mode gate the view models' commands: the licence through
    /// ViewModelBase (IsAppLicensed, IsAppLicensedNonBusy), the drawing tools through IsEnabled.
    /// </summary>
    public class LicenceGatingTests
    {
        private readonly AppState _app = new AppState();
        private readonly InputModeKeeper _keeper = new InputModeKeeper();
        private readonly DrawingToolsCreateViewModel _tools;

        public LicenceGatingTests()
        {
            _tools = new DrawingToolsCreateViewModel(_app, _keeper);
        }

        [Fact]
        public void AnUnlicensedAppIsNotLicensedAndOffersNoDrawing()
        {
            _app.Mode.OnNext(ApplicationGuiMode.Unlicensed);

            Assert.False(_tools.IsAppLicensed);
            Assert.False(_tools.IsAppLicensedNonBusy);
            Assert.False(_tools.DrawPointCommand.CanExecute(null));
        }

        [Theory]
        [InlineData(nameof(ApplicationGuiMode.Idle), false, false, true, false)]
        [InlineData(nameof(ApplicationGuiMode.NoCanvas), false, false, true, false)]
        [InlineData(nameof(ApplicationGuiMode.Normal), false, false, true, true)]
        [InlineData(nameof(ApplicationGuiMode.Normal), true, false, false, false)]
        [InlineData(nameof(ApplicationGuiMode.Normal), false, true, true, false)]
        public void DrawingNeedsALicensedEditableProjectWithACanvas(string mode, bool busy, bool viewOnly, bool licensedAndIdle, bool canDraw)
        {
            _app.Mode.OnNext(Enum.Parse<ApplicationGuiMode>(mode));
            _app.Busy.OnNext(busy);
            _app.ViewOnly.OnNext(viewOnly);

            Assert.True(_tools.IsAppLicensed);
            Assert.Equal(licensedAndIdle, _tools.IsAppLicensedNonBusy);
            Assert.Equal(canDraw, _tools.DrawSurfaceCommand.CanExecute(null));
        }

        [Fact]
        public void ADrawingCommandStartsItsInputMode()
        {
            _tools.DrawProfileLineCommand.Execute(null);

            Assert.Equal(InputMode.ProfileLineDrawing, _keeper.ActiveInputMode);
        }
    }
}
