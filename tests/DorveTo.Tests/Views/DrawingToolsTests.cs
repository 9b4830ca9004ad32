using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using DorveTo.Core.Common.Domain.ApplicationMode;
using DorveTo.Core.Common.Domain.Input;
using DorveTo.Core.Common.Toolkit.Observable;
using Xunit;

namespace DorveTo.Tests.Views
{
    /// <summary>
    /// Job 21 (line mode and snapping): the drawing tools' settings, which the input settings box and
    /// the drawing tools reach through ILineDrawingState and IDrawingController.
    /// </summary>
    public class DrawingToolsTests
    {
        [Theory]
        [InlineData("General", "GuidedBreakline", "GuidedBreakline")]
        [InlineData("Exact", "Arc", "Free")]
        [InlineData("Mitered", "Arc", "Arc")]
        [InlineData("Mitered", "GuidedBreakline", "Free")]
        public void TheCurrentStateLimitsTheLineModes(string state, string asked, string kept)
        {
            var current = new CurrentState(Enum.Parse<LogCategory2>(state));
            var tools = new DrawingToolsViewModel(new GuiModes(), current, null);
            ILineDrawingState lines = tools;

            lines.SetLineMode(Enum.Parse<LineDrawingMode>(asked));

            Assert.Equal(kept, lines.GetLineMode().ToString());
        }

        [Fact]
        public void AGuiModeChangeTurnsTheLineModeBackToFreeAndSnappingOff()
        {
            var modes = new GuiModes();
            var tools = new DrawingToolsViewModel(modes, new CurrentState(LogCategory2.General), null);
            ILineDrawingState lines = tools;
            IDrawingController controller = tools;
            LineDrawingMode shown = LineDrawingMode.Free;
            controller.LineModeChanges().Subscribe(mode => shown = mode);
            controller.SetLineMode(LineDrawingMode.Arc).Wait();
            controller.ToggleSnap(true).Wait();
            Assert.Equal(LineDrawingMode.Arc, shown);

            modes.Updates.OnNext(ObservableBoolean.Default);

            Assert.Equal(LineDrawingMode.Free, lines.GetLineMode());
            Assert.Equal(LineDrawingMode.Free, shown);
            Assert.False(lines.IsSnapping());
        }

        [Fact]
        public void ALateSubscriberFirstSeesTheCurrentSnappingAndEditMode()
        {
            var tools = new DrawingToolsViewModel(new GuiModes(), new CurrentState(LogCategory2.General), null);
            IDrawingController controller = tools;
            controller.ToggleSnap(true).Wait();
            tools.SetEditMode(EditTinMode.FlipEdge);

            bool? snapping = null;
            EditTinMode? editMode = null;
            controller.SnapChanges().Subscribe(value => snapping ??= value);
            ((IEditModeStore)tools).ObserveEditMode().Subscribe(mode => editMode ??= mode);

            Assert.True(snapping);
            Assert.Equal(EditTinMode.FlipEdge, editMode);
        }

        private sealed class CurrentState : ICurrentValueSource
        {
            private readonly LogCategory2 _state;

            public CurrentState(LogCategory2 state) => _state = state;

            public LogCategory2 GetCurrent() => _state;

            public IObservable<LogCategory2> CurrentChanges() => Observable.Return(_state);
        }

        private sealed class GuiModes : IGuiModeSource
        {
            public readonly Subject<ObservableBoolean> Updates = new Subject<ObservableBoolean>();

            public ApplicationGuiMode GetGuiMode() => ApplicationGuiMode.Normal;

            public IObservable<ApplicationGuiMode> GuiModeChanges() => Observable.Never<ApplicationGuiMode>();

            public IObservable<ObservableBoolean> BooChanges() => Observable.Never<ObservableBoolean>();

            public IObservable<ObservableBoolean> BooUpdates() => Updates;
        }
    }
}
