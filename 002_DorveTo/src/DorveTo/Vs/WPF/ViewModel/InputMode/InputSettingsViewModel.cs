/*
 * Keeps the input mode settings panel in step with the circle, line drawing, snapping, TIN editing
 * and offset line services, in both directions. Each setting has a backing field and a public
 * property. The property's setter stores the value and then calls a private Set method, which
 * forwards the value to its service only while its propagation flag reads true. A private Apply
 * method, driven by the service's stream, assigns the same property inside a scope activated with
 * that same flag. Visibility properties are computed from the active input mode, the offset Z
 * method and, for two of them, the active GUI profile combined with the mode. A measurement system
 * change converts the offset height between length units and rebuilds the distance display format,
 * and entering the offset line mode sends a focus signal to the view.
 */
using System;
using System.ComponentModel;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using PostSharp.Patterns.Model;
using DorveTo.Core.Common.Domain.GuiProfile;
using DorveTo.Core.Common.Domain.Input;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.WPF.ViewModel.Contract;
using DorveTo.Core.WPF.ViewModel.Infrastructure;
using DorveTo.Vs.WPF.ViewModel.Drawing;

namespace DorveTo.Vs.WPF.ViewModel.InputMode
{
	using InputMode = DorveTo.Core.Common.Domain.Input.InputMode;

	/// <summary>
	/// PostSharp's NotifyPropertyChanged aspect raises PropertyChanged for this class's properties,
	/// including getter-only ones such as the visibility flags when the values they read change, so
	/// none of the setters raise it by hand.
	/// </summary>
	[NotifyPropertyChanged]
	internal class InputSettingsViewModel : InputModeViewModelBase
	{
		/// <summary>
		/// The placeholder takes the length unit abbreviation: if the helper returns "m", the
		/// result is "0.00 m", a two-decimal display pattern.
		/// </summary>
		private const string CoordinateFormatTemplate = "0.00 {0}";

		/// <summary>
		/// The services are grouped by what they drive: circle start, line mode with distance and
		/// perpendicular snapping, offset line settings, geometry snapping, and TIN edit mode.
		/// </summary>
		private readonly IToggleSource _circleDrawingSettingsFeatureService;
		private readonly IDrawingController _lineDrawingSettingsService;
		private readonly IAnalysisSettings _offsetLineSettingsFeatureService;
		private readonly IBooleanSignal _snapSettingsFeatureService;
		private readonly IEditTinModeService _editTinSettingsFeatureService;

		/// <summary>
		/// There is one flag per two-way setting, and each is read by that setting's Set method and
		/// handed to the scope in its Apply method, so a new setting needs its own flag wired into
		/// both places.
		/// </summary>
		private readonly PropagationFlag _mustPropagateIsStartCircleWithCenterEnabledToService;
		private readonly PropagationFlag _mustPropagateActiveLineDrawingModeToService;
		private readonly PropagationFlag _mustPropagateIsGeometrySnappingEnabledToService;
		private readonly PropagationFlag _mustPropagateIsDistanceSnappingEnabledToService;
		private readonly PropagationFlag _mustPropagateIsPerpendicularSnappingEnabledToService;
		private readonly PropagationFlag _mustPropagateEditTinModeToService;
		private readonly PropagationFlag _mustPropagateOffsetDeltaZToService;
		private readonly PropagationFlag _mustPropagateOffsetSlopeZToService;
		private readonly PropagationFlag _mustPropagateOffsetCornerTypeToService;
		private readonly PropagationFlag _mustPropagateOffsetZMethodToService;
		/// <summary>
		/// A Subject keeps no value, so a focus request reaches only observers subscribed at the
		/// moment it is sent.
		/// </summary>
		private readonly ISubject<bool> _focusOnOffsetDeltaZEmitter;

		public EditViewModel EditViewModel { get; }
		public IObservable<bool> FocusOnOffsetDeltaZObservable { get; }
		/// <summary>
		/// Written only by OnDisplayMeasurementSystemChanged, so it stays null until that method
		/// first runs.
		/// </summary>
		public string DistanceFormatForDisplay { get; private set; }

		/// <summary>
		/// Backing fields hold the last value, whether it came from the user through a setter or
		/// from a service through an Apply method.
		/// </summary>
		private bool _isStartCircleWithCenterEnabled, _isGeometrySnappingEnabled, _isDistanceSnappingEnabled, _isPerpendicularSnappingEnabled;
		private LineDrawingMode _activeLineDrawingMode;
		private EditTinMode _activeEditTinMode;
		private double _offsetDeltaZ, _offsetSlopeZDegrees;
		private AnalysisProfile _offsetCornerType;
		private OffsetZMethod _offsetZMethod;

		/// <summary>
		/// Follows the drawing, snapping, TIN editing and offset line services: each value they
		/// report is shown without being sent back. The offset height takes the focus when the offset
		/// line mode starts.
		/// </summary>
		public InputSettingsViewModel(IViewModelObservables viewModelObservables, IViewModelInputModeKeeper viewModelInputModeKeeper,
			EditViewModel editViewModel, IToggleSource circleDrawingSettingsFeatureService, IDrawingController lineDrawingSettingsService,
			IAnalysisSettings offsetLineSettingsFeatureService, IBooleanSignal snapSettingsFeatureService, IEditTinModeService editTinSettingsFeatureService)
			: base(viewModelObservables, viewModelInputModeKeeper, true)
		{
			EditViewModel = editViewModel;
			_circleDrawingSettingsFeatureService = circleDrawingSettingsFeatureService;
			_lineDrawingSettingsService = lineDrawingSettingsService;
			_offsetLineSettingsFeatureService = offsetLineSettingsFeatureService;
			_snapSettingsFeatureService = snapSettingsFeatureService;
			_editTinSettingsFeatureService = editTinSettingsFeatureService;
			// Flags start true, so a value the user assigns through a property is forwarded to its
			// service from the outset.
			_mustPropagateIsStartCircleWithCenterEnabledToService = true;
			_mustPropagateActiveLineDrawingModeToService = true;
			_mustPropagateIsGeometrySnappingEnabledToService = true;
			_mustPropagateIsDistanceSnappingEnabledToService = true;
			_mustPropagateIsPerpendicularSnappingEnabledToService = true;
			_mustPropagateEditTinModeToService = true;
			_mustPropagateOffsetDeltaZToService = true;
			_mustPropagateOffsetSlopeZToService = true;
			_mustPropagateOffsetCornerTypeToService = true;
			_mustPropagateOffsetZMethodToService = true;
			_focusOnOffsetDeltaZEmitter = new Subject<bool>();
			FocusOnOffsetDeltaZObservable = _focusOnOffsetDeltaZEmitter;

			// Each service stream is routed to the Apply method of its setting, so values reported
			// by a service land in the property through the scoped path rather than the plain
			// setter.
			circleDrawingSettingsFeatureService.ObserveEnabled().Subscribe(ApplyIsStartCircleWithCenterEnabled);
			lineDrawingSettingsService.LineModeChanges().Subscribe(ApplyActiveLineDrawingMode);
			lineDrawingSettingsService.SnapChanges().Subscribe(ApplyIsDistanceSnappingEnabled);
			lineDrawingSettingsService.GridChanges().Subscribe(ApplyIsPerpendicularSnappingEnabled);
			snapSettingsFeatureService.Observe().Subscribe(ApplyIsGeometrySnappingEnabled);
			editTinSettingsFeatureService.ObserveEditMode().Subscribe(ApplyActiveEditTinMode);
			offsetLineSettingsFeatureService.ThresholdChanges().Subscribe(ApplyOffsetDeltaZ);
			offsetLineSettingsFeatureService.ModeChanges().Subscribe(ApplyOffsetSlopeZ);
			offsetLineSettingsFeatureService.ProfileChanges().Subscribe(ApplyOffsetCornerType);
			offsetLineSettingsFeatureService.OffsetZMethodChanges().Subscribe(ApplyOffsetZMethod);

			// Turns the keeper's PropertyChanged events for ActiveInputMode into a stream of
			// modes, seeded with the current mode. The stream is cold, so each of the two
			// subscriptions below adds its own handler and receives the seed on subscribing.
			var activeInputModeObservable = Observable
				.FromEventPattern<PropertyChangedEventHandler, PropertyChangedEventArgs>(
					handler => viewModelInputModeKeeper.PropertyChanged += handler,
					handler => viewModelInputModeKeeper.PropertyChanged -= handler)
				.Where(change => change.EventArgs.PropertyName == nameof(IViewModelInputModeKeeper.ActiveInputMode))
				.Select(change => viewModelInputModeKeeper.ActiveInputMode)
				.StartWith(viewModelInputModeKeeper.ActiveInputMode);
			// CombineLatest emits only after both sources have produced a value. The mode stream
			// emits at once because of StartWith, so the first tuple arrives when the GUI profile
			// observable first emits.
			viewModelObservables.ActiveGuiProfileObservable
				.CombineLatest(activeInputModeObservable, Tuple.Create)
				.Subscribe(SetActiveGuiProfileActiveInputModeTuple);
			// Fires on every switch into OffsetLine, and also on subscription if the mode is
			// already OffsetLine. That first signal is sent before anything outside the
			// constructor can subscribe, so no observer receives it.
			activeInputModeObservable
				.Where(inputMode => inputMode == InputMode.OffsetLine)
				.Subscribe(inputMode => _focusOnOffsetDeltaZEmitter.OnNext(true));
		}

		/// <summary>Moves focus to the offset delta Z field, as entering the offset line mode does.</summary>
		public void StartSettingOffsetDeltaZ()
		{
			// The payload is always true; observers react to the signal itself, not its value.
			_focusOnOffsetDeltaZEmitter.OnNext(true);
		}

		/// <summary>The offset settings belong to the offset line mode.</summary>
		public bool AreOffsetControlsVisible => ActiveInputMode == InputMode.OffsetLine;

		/// <summary>
		/// The line drawing modes, distance snapping and perpendicular snapping visibilities all
		/// test the same three modes: polyline, boundary and surface drawing.
		/// </summary>
		public bool AreLineDrawingModesVisible
		{
			get
			{
				return ActiveInputMode == InputMode.PolylineDrawing ||
				       ActiveInputMode == InputMode.BoundaryDrawing ||
				       ActiveInputMode == InputMode.SurfaceDrawing;
			}
		}

        public bool IsDistanceSnappingVisible
        {
		    get
		    {
		        return ActiveInputMode == InputMode.PolylineDrawing ||
		               ActiveInputMode == InputMode.BoundaryDrawing ||
		               ActiveInputMode == InputMode.SurfaceDrawing;
            }
        }

		public bool IsPerpendicularSnappingVisible
		{
			get
			{
				return ActiveInputMode == InputMode.PolylineDrawing ||
				       ActiveInputMode == InputMode.BoundaryDrawing ||
				       ActiveInputMode == InputMode.SurfaceDrawing;
			}
		}

		/// <summary>
		/// Tells PostSharp's dependency analysis to accept this getter, which reads another
		/// computed property together with OffsetZMethod.
		/// </summary>
		[SafeForDependencyAnalysis]
		public bool IsOffsetDeltaZVisible
		{
		    get
		    {
		        // The offset height and offset slope fields are mutually exclusive, and both are
		        // hidden when the method is neither DeltaZ nor Slope.
		        return AreOffsetControlsVisible && 
                       OffsetZMethod == OffsetZMethod.DeltaZ;
		    }
		}

		[SafeForDependencyAnalysis]
		public bool IsOffsetSlopeZVisible
		{
		    get
		    {
		        return AreOffsetControlsVisible && 
                       OffsetZMethod == OffsetZMethod.Slope;
		    }
		}

		/// <summary>
		/// Lists seventeen modes: the fourteen in AreSnapSettingsVisible plus OffsetLine,
		/// TinEditing and ProfileLineEditing, which show the box without snap settings.
		/// </summary>
		public bool IsSettingsBoxVisible
		{
			get
			{
				return ActiveInputMode == InputMode.PolylineDrawing || 
				       ActiveInputMode == InputMode.BoundaryDrawing || 
				       ActiveInputMode == InputMode.SurfaceDrawing || 
				       ActiveInputMode == InputMode.OffsetLine ||
				       ActiveInputMode == InputMode.PointDrawing ||
				       ActiveInputMode == InputMode.DistanceMeasuring ||
				       ActiveInputMode == InputMode.HeightMeasuring ||
				       ActiveInputMode == InputMode.SlopeMeasuring ||
				       ActiveInputMode == InputMode.RectangleDrawing ||
				       ActiveInputMode == InputMode.ArcDrawing ||
				       ActiveInputMode == InputMode.CircleDrawing ||
				       ActiveInputMode == InputMode.OnTerrainEditing ||
				       ActiveInputMode == InputMode.XYEditing ||
				       ActiveInputMode == InputMode.ZEditing ||
				       ActiveInputMode == InputMode.InterpolateZ ||
				       ActiveInputMode == InputMode.TinEditing ||
				       ActiveInputMode == InputMode.ProfileLineEditing;
			}
		}

		public bool AreSnapSettingsVisible
		{
			get
			{
				return ActiveInputMode == InputMode.PolylineDrawing ||
				       ActiveInputMode == InputMode.BoundaryDrawing ||
				       ActiveInputMode == InputMode.SurfaceDrawing ||
				       ActiveInputMode == InputMode.PointDrawing ||
				       ActiveInputMode == InputMode.DistanceMeasuring ||
				       ActiveInputMode == InputMode.HeightMeasuring ||
				       ActiveInputMode == InputMode.SlopeMeasuring ||
				       ActiveInputMode == InputMode.OnTerrainEditing ||
				       ActiveInputMode == InputMode.XYEditing ||
				       ActiveInputMode == InputMode.ZEditing ||
				       ActiveInputMode == InputMode.InterpolateZ ||
				       ActiveInputMode == InputMode.ArcDrawing ||
				       ActiveInputMode == InputMode.CircleDrawing ||
				       ActiveInputMode == InputMode.RectangleDrawing;
			}
		}

		public bool AreSnapSettingsEnabled
		{
			get
			{
				// InterpolateZ shows the snap settings but leaves them disabled; every other mode
				// in the visible list also enables them.
				return AreSnapSettingsVisible
				       && ActiveInputMode != InputMode.InterpolateZ;
			}
		}

		public bool IsStartCircleWithCenterEnabled
		{
			get => _isStartCircleWithCenterEnabled;
			// The field is written before the Set call, so the displayed value changes even when
			// nothing is forwarded to the service.
			set { _isStartCircleWithCenterEnabled = value; SetIsStartCircleWithCenterEnabled(value); }
		}

		private void ApplyIsStartCircleWithCenterEnabled(bool isEnabled)
		{
			// The assignment runs inside a scope activated with the same flag that
			// SetIsStartCircleWithCenterEnabled checks. Every Apply method below follows this
			// pattern for its own setting.
			using (NoPropertyChangedPropagationScope.Activate(_mustPropagateIsStartCircleWithCenterEnabledToService, this))
			{
				IsStartCircleWithCenterEnabled = isEnabled;
			}
		}

		private async void SetIsStartCircleWithCenterEnabled(bool isEnabled)
		{
			// The service is called only while the flag reads true. The method is async void, so
			// the setter returns before the call finishes and nothing here observes its result or
			// any exception.
			if (_mustPropagateIsStartCircleWithCenterEnabledToService)
			{
				await _circleDrawingSettingsFeatureService.SetEnabledAsync(isEnabled);
			}
		}

		public LineDrawingMode ActiveLineDrawingMode
		{
			get => _activeLineDrawingMode;
			set { _activeLineDrawingMode = value; SetActiveLineDrawingMode(value); }
		}

		private void ApplyActiveLineDrawingMode(LineDrawingMode lineDrawingMode)
		{
			using (NoPropertyChangedPropagationScope.Activate(_mustPropagateActiveLineDrawingModeToService, this))
			{
				ActiveLineDrawingMode = lineDrawingMode;
			}
		}

		private async void SetActiveLineDrawingMode(LineDrawingMode lineDrawingMode)
		{
			if (_mustPropagateActiveLineDrawingModeToService)
			{
				await _lineDrawingSettingsService.SetLineMode(lineDrawingMode);
			}
		}

		public bool IsGeometrySnappingEnabled
		{
			get => _isGeometrySnappingEnabled;
			set { _isGeometrySnappingEnabled = value; SetIsGeometrySnappingEnabled(value); }
		}
		public bool IsDistanceSnappingEnabled
		{
			get => _isDistanceSnappingEnabled;
			set { _isDistanceSnappingEnabled = value; SetIsDistanceSnappingEnabled(value); }
		}
		public bool IsPerpendicularSnappingEnabled
		{
			get => _isPerpendicularSnappingEnabled;
			set { _isPerpendicularSnappingEnabled = value; SetIsPerpendicularSnappingEnabled(value); }
		}

		private void ApplyIsGeometrySnappingEnabled(bool isEnabled)
		{
			using (NoPropertyChangedPropagationScope.Activate(_mustPropagateIsGeometrySnappingEnabledToService, this))
			{
				IsGeometrySnappingEnabled = isEnabled;
			}
		}

		private async void SetIsGeometrySnappingEnabled(bool isEnabled)
		{
			if (_mustPropagateIsGeometrySnappingEnabledToService)
			{
				await _snapSettingsFeatureService.SetAsync(isEnabled);
			}
		}

		private void ApplyIsDistanceSnappingEnabled(bool isEnabled)
		{
			using (NoPropertyChangedPropagationScope.Activate(_mustPropagateIsDistanceSnappingEnabledToService, this))
			{
				IsDistanceSnappingEnabled = isEnabled;
			}
		}

		private async void SetIsDistanceSnappingEnabled(bool isEnabled)
		{
			if (_mustPropagateIsDistanceSnappingEnabledToService)
			{
				// Distance snapping goes to ToggleSnap and perpendicular snapping to ToggleGrid on
				// the same line drawing service, matching the SnapChanges and GridChanges streams
				// subscribed in the constructor.
				await _lineDrawingSettingsService.ToggleSnap(isEnabled);
			}
		}

		private void ApplyIsPerpendicularSnappingEnabled(bool isEnabled)
		{
			using (NoPropertyChangedPropagationScope.Activate(_mustPropagateIsPerpendicularSnappingEnabledToService, this))
			{
				IsPerpendicularSnappingEnabled = isEnabled;
			}
		}

		private async void SetIsPerpendicularSnappingEnabled(bool isEnabled)
		{
			if (_mustPropagateIsPerpendicularSnappingEnabledToService)
			{
				await _lineDrawingSettingsService.ToggleGrid(isEnabled);
			}
		}

		public EditTinMode ActiveEditTinMode
		{
			get => _activeEditTinMode;
			set { _activeEditTinMode = value; SetActiveEditTinMode(value); }
		}

		private void ApplyActiveEditTinMode(EditTinMode activeTinMode)
		{
			using (NoPropertyChangedPropagationScope.Activate(_mustPropagateEditTinModeToService, this))
			{
				ActiveEditTinMode = activeTinMode;
			}
		}

		private async void SetActiveEditTinMode(EditTinMode mode)
		{
			if (_mustPropagateEditTinModeToService)
			{
				await _editTinSettingsFeatureService.SetEditMode2(mode);
			}
		}

        /// <summary>
        /// Both flags are set only in SetActiveGuiProfileActiveInputModeTuple, so they read false
        /// until the combined profile and mode stream first emits.
        /// </summary>
        public bool IsGuidedBreaklineDrawingVisible { get; private set; }
        public bool IsArcDrawingVisible { get; private set; }
		public double OffsetDeltaZ
		{
			get => _offsetDeltaZ;
			set { _offsetDeltaZ = value; SetOffsetDeltaZ(value); }
		}

        private void ApplyOffsetDeltaZ(double offsetDeltaZ)
        {
	        using (NoPropertyChangedPropagationScope.Activate(_mustPropagateOffsetDeltaZToService, this))
	        {
		        OffsetDeltaZ = offsetDeltaZ;
	        }
        }

        private async void SetOffsetDeltaZ(double offsetDeltaZ)
        {
	        if (_mustPropagateOffsetDeltaZToService)
	        {
		        await _offsetLineSettingsFeatureService.SetThreshold(offsetDeltaZ);
	        }
        }

		public double OffsetSlopeZDegrees
		{
			get => _offsetSlopeZDegrees;
			set { _offsetSlopeZDegrees = value; SetOffsetSlopeZ(value); }
		}

		/// <summary>
		/// The service reports the slope as an Angle on its ModeChanges stream, while the property
		/// holds plain degrees for the view.
		/// </summary>
		private void ApplyOffsetSlopeZ(Angle offsetSlopeZ)
		{
			using (NoPropertyChangedPropagationScope.Activate(_mustPropagateOffsetSlopeZToService, this))
			{
				OffsetSlopeZDegrees = offsetSlopeZ.ToDegrees();
			}
		}

		private async void SetOffsetSlopeZ(double offsetSlopeDegrees)
		{
			if (_mustPropagateOffsetSlopeZToService)
			{
				// Converts the degrees back to an Angle for SetMode, so a slope round-trips
				// between Angle and degrees on each exchange with the service.
				await _offsetLineSettingsFeatureService.SetMode(Angle.FromDegrees(offsetSlopeDegrees));
			}
		}

		public AnalysisProfile OffsetCornerType
		{
			get => _offsetCornerType;
			set { _offsetCornerType = value; SetOffsetCornerType(value); }
		}

        private void ApplyOffsetCornerType(AnalysisProfile cornerType)
        {
	        using (NoPropertyChangedPropagationScope.Activate(_mustPropagateOffsetCornerTypeToService, this))
	        {
		        OffsetCornerType = cornerType;
	        }
        }

        private async void SetOffsetCornerType(AnalysisProfile type)
        {
	        if (_mustPropagateOffsetCornerTypeToService)
	        {
		        await _offsetLineSettingsFeatureService.SetProfile(type);
	        }
        }

		public OffsetZMethod OffsetZMethod
		{
			get => _offsetZMethod;
			set { _offsetZMethod = value; SetOffsetZMethod(value); }
		}

		private void ApplyOffsetZMethod(OffsetZMethod method)
		{
			using (NoPropertyChangedPropagationScope.Activate(_mustPropagateOffsetZMethodToService, this))
			{
				OffsetZMethod = method;
			}
		}

		private async void SetOffsetZMethod(OffsetZMethod method)
		{
			if (_mustPropagateOffsetZMethodToService)
			{
				await _offsetLineSettingsFeatureService.SetOffsetZMethod(method);
			}
		}

		protected override void OnDisplayMeasurementSystemChanged(UnitSet? oldMeasurementSystem, UnitSet? newMeasurementSystem)
		{
			// Conversion needs both units; on the first assignment, or when either side is null,
			// the number is kept as it stands.
			if (newMeasurementSystem.HasValue && oldMeasurementSystem.HasValue)
			{
				// Assigned through the public property rather than ApplyOffsetDeltaZ, so the
				// converted value passes through SetOffsetDeltaZ and is forwarded to the service
				// when the flag reads true.
				OffsetDeltaZ = MeasurementSystemHelper.Convert(OffsetDeltaZ, oldMeasurementSystem.Value.LengthUnit,
					newMeasurementSystem.Value.LengthUnit);
			}

			// With no new measurement system the abbreviation is empty, so the format becomes
			// "0.00 " with a trailing space.
			var abbreviation = !newMeasurementSystem.HasValue ? string.Empty : MeasurementSystemHelper.Abbreviation(newMeasurementSystem.Value.LengthUnit);
			DistanceFormatForDisplay = string.Format(CoordinateFormatTemplate, abbreviation);
		}

        private void SetActiveGuiProfileActiveInputModeTuple(Tuple<GuiProfile, InputMode> tup)
		{
		    // Item1 is the GUI profile and Item2 the input mode. Guided breaklines need support
		    // for the Mountain profile and arc drawing needs Ridge, and both are limited to the
		    // three line drawing modes.
		    IsGuidedBreaklineDrawingVisible = DoesGuiProfileSupport(GuiProfile.Mountain, tup.Item1) && (tup.Item2 == InputMode.PolylineDrawing || tup.Item2 == InputMode.BoundaryDrawing || tup.Item2 == InputMode.SurfaceDrawing);
            IsArcDrawingVisible = DoesGuiProfileSupport(GuiProfile.Ridge, tup.Item1) && (tup.Item2 == InputMode.PolylineDrawing || tup.Item2 == InputMode.BoundaryDrawing || tup.Item2 == InputMode.SurfaceDrawing);
		}
	}
}
