using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.GuiProfile;
using DorveTo.Core.Common.Domain.Input;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.WPF.ViewModel.Biz;
using DorveTo.Vs.WPF.ViewModel.Drawing;
using DorveTo.Vs.WPF.ViewModel.InputMode;
using Xunit;

namespace DorveTo.Tests.Views
{
    /// <summary>
    /// Job 21 (snapping, line mode, circle, TIN edit and offset line options): the input settings box
    /// sends each choice to its service and shows what the services report.
    /// </summary>
    public class InputSettingsTests
    {
        private readonly AppState _app = new AppState();
        private readonly Settings _services = new Settings();
        private readonly InputModes _inputModes = new InputModes();
        private readonly InputSettingsViewModel _box;

        public InputSettingsTests()
        {
            var keeper = new ViewModelInputModeKeeper(_inputModes);
            var edit = new EditViewModel(_app, keeper, new PointSelector(), _inputModes, new Surfaces());
            _box = new InputSettingsViewModel(_app, keeper, edit, _services, _services, _services, _services, _services);
        }

        [Fact]
        public void EachChoiceReachesItsService()
        {
            _box.IsGeometrySnappingEnabled = true;
            _box.IsDistanceSnappingEnabled = true;
            _box.IsPerpendicularSnappingEnabled = true;
            _box.ActiveLineDrawingMode = LineDrawingMode.Arc;
            _box.IsStartCircleWithCenterEnabled = true;
            _box.ActiveEditTinMode = EditTinMode.RemoveEdge;
            _box.OffsetDeltaZ = 2.5;
            _box.OffsetSlopeZDegrees = 45;
            _box.OffsetCornerType = AnalysisProfile.Round;
            _box.OffsetZMethod = OffsetZMethod.Slope;

            Assert.Equal(new[]
            {
                "geometry snapping True", "distance snapping True", "perpendicular snapping True", "line mode Arc",
                "circle from centre True", "TIN edit RemoveEdge", "offset height 2.5", "offset slope 45",
                "corner Round", "offset Z Slope",
            }, _services.Sent);
        }

        [Fact]
        public void AValueReportedByAServiceIsShownAndNotSentBack()
        {
            _services.GeometrySnapping.OnNext(true);
            _services.LineMode.OnNext(LineDrawingMode.GuidedBreakline);
            _services.Threshold.OnNext(1.25);
            _services.Slope.OnNext(Angle.FromDegrees(30));

            Assert.True(_box.IsGeometrySnappingEnabled);
            Assert.Equal(LineDrawingMode.GuidedBreakline, _box.ActiveLineDrawingMode);
            Assert.Equal(1.25, _box.OffsetDeltaZ);
            Assert.Equal(30, _box.OffsetSlopeZDegrees, 9);
            Assert.Empty(_services.Sent);

            // The next choice of the user is sent again.
            _box.IsGeometrySnappingEnabled = false;
            Assert.Equal(new[] { "geometry snapping False" }, _services.Sent);
        }

        [Fact]
        public void TheOffsetHeightKeepsItsLengthWhenTheUnitsChange()
        {
            _box.OffsetDeltaZ = 3.048;
            _services.Sent.Clear();

            _app.Units.OnNext(MeasurementSystemFacade.GetDefaultUnitSet(MeasurementSystem.ImperialIntl));

            Assert.Equal(10, _box.OffsetDeltaZ, 9);
            Assert.Single(_services.Sent);
            Assert.Equal("0.00 ft", _box.DistanceFormatForDisplay);
        }

        [Theory]
        [InlineData(nameof(GuiProfile.Valley), nameof(InputMode.PolylineDrawing), false, false)]
        [InlineData(nameof(GuiProfile.Ridge), nameof(InputMode.PolylineDrawing), true, false)]
        [InlineData(nameof(GuiProfile.Mountain), nameof(InputMode.BoundaryDrawing), true, true)]
        [InlineData(nameof(GuiProfile.Peak), nameof(InputMode.SurfaceDrawing), true, true)]
        [InlineData(nameof(GuiProfile.Peak), nameof(InputMode.PointDrawing), false, false)]
        public void ArcAndGuidedBreaklinesNeedTheirTierAndALineDrawingMode(string profile, string mode, bool arc, bool guidedBreakline)
        {
            _app.Profile.OnNext(Enum.Parse<GuiProfile>(profile));
            _box.ActiveInputMode = Enum.Parse<InputMode>(mode);

            Assert.Equal(arc, _box.IsArcDrawingVisible);
            Assert.Equal(guidedBreakline, _box.IsGuidedBreaklineDrawingVisible);
        }

        [Fact]
        public void TheOffsetLineModeShowsTheOffsetOfItsZMethodAndFocusesTheHeight()
        {
            var focusRequests = 0;
            _box.FocusOnOffsetDeltaZObservable.Subscribe(_ => focusRequests++);

            _box.ActiveInputMode = InputMode.OffsetLine;
            _box.OffsetZMethod = OffsetZMethod.DeltaZ;
            Assert.True(_box.IsOffsetDeltaZVisible);
            Assert.False(_box.IsOffsetSlopeZVisible);

            _box.OffsetZMethod = OffsetZMethod.Slope;
            Assert.False(_box.IsOffsetDeltaZVisible);
            Assert.True(_box.IsOffsetSlopeZVisible);
            Assert.False(_box.AreSnapSettingsVisible);
            Assert.Equal(1, focusRequests);

            _box.ActiveInputMode = InputMode.PolylineDrawing;
            Assert.False(_box.IsOffsetSlopeZVisible);
            Assert.True(_box.AreSnapSettingsEnabled);
        }

        /// <summary>The input mode service: it takes every mode asked for.</summary>
        private sealed class InputModes : InputModeFeatureService
        {
            private readonly BehaviorSubject<InputMode> _mode = new BehaviorSubject<InputMode>(InputMode.Default);

            public IObservable<InputMode> ObserveInputMode() => _mode;

            public Task<bool> SetInputModeAsync(InputMode mode)
            {
                _mode.OnNext(mode);
                return Task.FromResult(true);
            }
        }

        private sealed class PointSelector : IPointSelector
        {
            public IObservable<Vector32?> ObserveSelectedPoint() => Observable.Never<Vector32?>();
            public Task SelectPointAsync(Vector32 point) => Task.CompletedTask;
            public Task ClearSelectionAsync() => Task.CompletedTask;
        }

        private sealed class Surfaces : SurfaceFeatureService
        {
            public IObservable<bool> ObserveTileStatus() => Observable.Never<bool>();
            public IObservable<bool> ObserveGroupStatus() => Observable.Never<bool>();
            public Task StartLoadAsync() => Task.CompletedTask;
            public Task TriangulateWithinBoundaryAsync() => Task.CompletedTask;
            public Task RefreshAsync() => Task.CompletedTask;
            public Task ClearAsync() => Task.CompletedTask;
            public Task RebuildAsync() => Task.CompletedTask;
        }

        /// <summary>The circle, line drawing, offset line, snapping and TIN edit services in one: it logs what it is sent.</summary>
        private sealed class Settings : IToggleSource, IDrawingController, IAnalysisSettings, IBooleanSignal, IEditTinModeService
        {
            public readonly List<string> Sent = new List<string>();
            public readonly Subject<bool> GeometrySnapping = new Subject<bool>();
            public readonly Subject<LineDrawingMode> LineMode = new Subject<LineDrawingMode>();
            public readonly Subject<double> Threshold = new Subject<double>();
            public readonly Subject<Angle> Slope = new Subject<Angle>();

            private Task Log(string what)
            {
                Sent.Add(what);
                return Task.CompletedTask;
            }

            public Task SetEnabledAsync(bool enabled) => Log("circle from centre " + enabled);
            public IObservable<bool> ObserveEnabled() => Observable.Never<bool>();
            public Task SetLineMode(LineDrawingMode mode) => Log("line mode " + mode);
            public Task ToggleSnap(bool enabled) => Log("distance snapping " + enabled);
            public Task ToggleGrid(bool visible) => Log("perpendicular snapping " + visible);
            public IObservable<LineDrawingMode> LineModeChanges() => LineMode;
            public IObservable<bool> SnapChanges() => Observable.Never<bool>();
            public IObservable<bool> GridChanges() => Observable.Never<bool>();
            public Task SetThreshold(double threshold) => Log("offset height " + threshold.ToString(System.Globalization.CultureInfo.InvariantCulture));
            public Task SetMode(Angle angle) => Log("offset slope " + Math.Round(angle.ToDegrees(), 6).ToString(System.Globalization.CultureInfo.InvariantCulture));
            public Task SetProfile(AnalysisProfile profile) => Log("corner " + profile);
            public Task SetOffsetZMethod(OffsetZMethod method) => Log("offset Z " + method);
            public IObservable<double> ThresholdChanges() => Threshold;
            public IObservable<Angle> ModeChanges() => Slope;
            public IObservable<AnalysisProfile> ProfileChanges() => Observable.Never<AnalysisProfile>();
            public IObservable<OffsetZMethod> OffsetZMethodChanges() => Observable.Never<OffsetZMethod>();
            public Task SetAsync(bool value) => Log("geometry snapping " + value);
            public IObservable<bool> Observe() => GeometrySnapping;
            public Task SetEditMode2(EditTinMode mode) => Log("TIN edit " + mode);
            public IObservable<EditTinMode> ObserveEditMode() => Observable.Never<EditTinMode>();
        }
    }
}
