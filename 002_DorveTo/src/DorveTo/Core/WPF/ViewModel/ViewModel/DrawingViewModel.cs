/*
 * Keeps the drawing ribbon in step with two services. Five boolean toggles mirror the snapping and
 * terrain lens settings, and two dropdowns pick the active boundary or polyline drawing mode. A
 * user edit goes through a property setter, which stores the value and then, if that toggle's
 * PropagationFlag allows it, starts a call to the drawing controller or the lens settings service.
 * Values pushed from the services arrive through the constructor's subscriptions and are assigned
 * through the same setters, inside a NoPropertyChangedPropagationScope tied to the matching flag.
 * Dropdown commands validate the chosen mode and update the shared converter state, header and
 * icon before they set ActiveInputMode.
 */
using System.Windows.Input;
using System;
using PostSharp.Patterns.Model;
using DorveTo.Core.Common.Domain.Input;
using DorveTo.Core.Resources.L10N.Common;
using DorveTo.Core.WPF.ViewModel.Contract;
using DorveTo.Core.WPF.ViewModel.Infrastructure;
using InputMode = DorveTo.Core.Common.Domain.Input.InputMode;

namespace DorveTo.Core.WPF.ViewModel.ViewModel
{
	internal partial class DrawingViewModel : InputModeViewModelBase
	{
		/// <summary>
		/// The drawing controller receives the two snapping toggles (ToggleSnap, ToggleGrid); the
		/// lens settings service receives the three lens toggles and the reset command.
		/// </summary>
		private readonly IDrawingController _lineDrawingSettingsFeatureService;
		private readonly ILensSettings      _userTerrainLensService;
		/// <summary>
		/// There is one flag per toggle, and each starts true. The matching Set method checks it
		/// before calling a service, and the matching notification handler passes it to
		/// NoPropertyChangedPropagationScope, so it separates user edits from values that come from
		/// the services.
		/// </summary>
		private readonly PropagationFlag _mustPropagateIsSlopeMapLensActiveToService = true;
		private readonly PropagationFlag _mustPropagateIsTransparentLensActiveToService = true;
		private readonly PropagationFlag _mustPropagateIsElevationLensActiveToService = true;
		private readonly PropagationFlag _mustPropagateIsDistanceSnappingEnabledToService = true;
		private readonly PropagationFlag _mustPropagateIsPerpendicularSnappingEnabledToService = true;

		/// <summary>
		/// These are the values the getters read. Each is written before the service call starts,
		/// so the getter shows the new value while that call is still pending.
		/// </summary>
		private bool                 _isSlopeMapLensActive;
		private bool                 _isTransparentLensActive;
		private bool                 _isElevationLensActive;
		private bool                 _isDistanceSnappingEnabled;
		private bool                 _isPerpendicularSnappingEnabled;

		/// <summary>
		/// Follows the drawing settings (snapping) and the terrain lenses, as the terrain lens view
		/// model does; the drawing modes start on boundary and polyline drawing.
		/// </summary>
		public DrawingViewModel(IViewModelObservables viewModelObservables, IViewModelInputModeKeeper viewModelInputModeKeeper,
			IDrawingController lineDrawingSettingsFeatureService, ILensSettings userTerrainLensService, ITerrainLensChanges terrainLensChanges)
			: base(viewModelObservables, viewModelInputModeKeeper, true)
		{
			_lineDrawingSettingsFeatureService = lineDrawingSettingsFeatureService;
			_userTerrainLensService = userTerrainLensService;
			// These header strings are the same ones GetHeaderForInputMode returns for the
			// matching modes.
			BoundaryButtonHeaders = new[] { StringResources.Boundary, StringResources.Circle, StringResources.Rectangle };
			PolylineButtonHeaders = new[] { StringResources.Polyline, StringResources.Arc };
			// The default selections set only the headers, the icons and the converter's group
			// modes; the constructor does not assign ActiveInputMode.
			SetSelectedBoundaryDrawingMode(InputMode.BoundaryDrawing);
			SetSelectedPolylineDrawingMode(InputMode.PolylineDrawing);

			// Snap changes feed distance snapping and grid changes feed perpendicular snapping.
			// The lens stream's locked, visible and selected changes feed the slope map,
			// transparent and elevation lenses in that order. The subscriptions start after the
			// headers and defaults are set.
			lineDrawingSettingsFeatureService.SnapChanges().Subscribe(__ReceiveNotificationFrom_DistanceSnapping_IsEnabled_Of_LogicalState);
			lineDrawingSettingsFeatureService.GridChanges().Subscribe(__ReceiveNotificationFrom_PerpendicularSnapping_IsEnabled_Of_LogicalState);
			terrainLensChanges.IsLockedChanges().Subscribe(__ReceiveNotificationFrom_SlopeMapLens_IsActive_Of_LogicalState);
			terrainLensChanges.IsVisibleChanges().Subscribe(__ReceiveNotificationFrom_TransparentLens_IsActive_Of_LogicalState);
			terrainLensChanges.IsSelectedChanges().Subscribe(__ReceiveNotificationFrom_ElevationLens_IsActive_Of_LogicalState);
		}

		public bool IsSlopeMapLensActive
		{
			get => _isSlopeMapLensActive;
			// The setter stores the value first and then calls SetIsSlopeMapLensActive, which
			// returns at its first await, so the setter does not wait for SetShowSlope to finish.
			// The other four toggles follow the same pattern.
			set { _isSlopeMapLensActive = value; SetIsSlopeMapLensActive(value); }
		}

		public bool IsTransparentLensActive
		{
			get => _isTransparentLensActive;
			set { _isTransparentLensActive = value; SetIsTransparentLensActive(value); }
		}

		public bool IsElevationLensActive
		{
			get => _isElevationLensActive;
			set { _isElevationLensActive = value; SetIsElevationLensActive(value); }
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

		/// <summary>
		/// True for polyline, boundary and surface drawing. ArcDrawing, CircleDrawing and
		/// RectangleDrawing give false even though they are drawing modes.
		/// </summary>
		public bool AreLineSettingButtonsEnabled => (ActiveInputMode == InputMode.PolylineDrawing  ||
													   ActiveInputMode == InputMode.BoundaryDrawing) ||
													  ActiveInputMode == InputMode.SurfaceDrawing;

		/// <summary>
		/// This is true for any of the three modes the boundary dropdown offers; the attribute
		/// marks the getter for PostSharp's dependency analysis.
		/// </summary>
		[SafeForDependencyAnalysis]
		public bool AnyBoundaryDrawingModeIsActive => ActiveInputMode == InputMode.BoundaryDrawing || ActiveInputMode == InputMode.CircleDrawing || ActiveInputMode == InputMode.RectangleDrawing;

		public string                  SelectedBoundaryDrawingModeHeader
		{
			get; private set;
		}

		public System.Collections.Generic.IEnumerable<string> BoundaryButtonHeaders
		{
			get;
		}

		public string BoundaryDrawingIconPath
		{
			get; private set;
		}

		public string                  SelectedPolylineDrawingModeHeader
		{
			get; private set;
		}

		public System.Collections.Generic.IEnumerable<string> PolylineButtonHeaders
		{
			get;
		}

		public string                  PolylineDrawingIconPath
		{
			get; private set;
		}

		/// <summary>
		/// Maps each of the five dropdown modes to its localized header. SurfaceDrawing falls into
		/// the default branch and throws like any unlisted mode, so it must never reach the
		/// selection methods.
		/// </summary>
		private static string GetHeaderForInputMode(InputMode inputMode)
		{
			switch (inputMode)
			{
				case InputMode.BoundaryDrawing:
					return StringResources.Boundary;
				case InputMode.PolylineDrawing:
					return StringResources.Polyline;
				case InputMode.ArcDrawing:
					return StringResources.Arc;
				case InputMode.CircleDrawing:
					return StringResources.Circle;
				case InputMode.RectangleDrawing:
					return StringResources.Rectangle;
				case InputMode.SurfaceDrawing:
				default:
					throw new ArgumentOutOfRangeException($"{inputMode} is not a valid {nameof(InputMode)} for drawing view model");
			}
		}

		/// <summary>
		/// Covers the same five modes as GetHeaderForInputMode and returns an application-relative
		/// image path; when a mode is added, both switches need the new case.
		/// </summary>
		private static string GetIconPathForInputMode(InputMode inputMode)
		{
			switch (inputMode)
			{
				case InputMode.BoundaryDrawing:
					return @"/Resources/Images/Boundary.png";
				case InputMode.PolylineDrawing:
					return @"/Resources/Images/Polyline.png";
				case InputMode.ArcDrawing:
					return @"/Resources/Images/Arc.png";
				case InputMode.CircleDrawing:
					return @"/Resources/Images/Circle.png";
				case InputMode.RectangleDrawing:
					return @"/Resources/Images/Rectangle.png";
				case InputMode.SurfaceDrawing:
				default:
					throw new ArgumentOutOfRangeException($"{inputMode} is not a valid {nameof(InputMode)} for drawing view model");
			}
		}

		/// <summary>
		/// Perpendicular snapping is forwarded as ToggleGrid. While the flag is off, nothing
		/// reaches the controller and only the backing field changes.
		/// </summary>
		private async void SetIsPerpendicularSnappingEnabled(bool isEnabled)
		{
			if (_mustPropagateIsPerpendicularSnappingEnabledToService)
			{
				await _lineDrawingSettingsFeatureService.ToggleGrid(isEnabled);
			}
		}

		private async void SetIsDistanceSnappingEnabled(bool isEnabled)
		{
			if (_mustPropagateIsDistanceSnappingEnabledToService)
			{
				await _lineDrawingSettingsFeatureService.ToggleSnap(isEnabled);
			}
		}

		/// <summary>
		/// The transparent lens maps to SetShowOverlay, the elevation lens to SetShowShading and
		/// the slope map lens to SetShowSlope.
		/// </summary>
		private async void SetIsTransparentLensActive(bool isActive)
		{
			if (_mustPropagateIsTransparentLensActiveToService)
			{
				await _userTerrainLensService.SetShowOverlay(isActive);
			}
		}

		private async void SetIsElevationLensActive(bool isActive)
		{
			if (_mustPropagateIsElevationLensActiveToService)
			{
				await _userTerrainLensService.SetShowShading(isActive);
			}
		}

		private async void SetIsSlopeMapLensActive(bool isActive)
		{
			if (_mustPropagateIsSlopeMapLensActiveToService)
			{
				await _userTerrainLensService.SetShowSlope(isActive);
			}
		}

		/// <summary>
		/// The selection is updated before ActiveInputMode, so a mode that
		/// SetSelectedBoundaryDrawingMode rejects throws before the active mode changes.
		/// </summary>
		private void SetBoundaryDrawingModeFromDropdown(InputMode inputMode)
		{
			SetSelectedBoundaryDrawingMode(inputMode);
			ActiveInputMode = inputMode;
		}

		private void SetPolylineDrawingModeFromDropdown(InputMode inputMode)
		{
			SetSelectedPolylineDrawingMode(inputMode);
			ActiveInputMode = inputMode;
		}

		private void SetSelectedBoundaryDrawingMode(InputMode boundaryDrawingMode)
		{
			// Validation runs before any assignment, so an invalid mode leaves the converter
			// state, the header and the icon as they were.
			switch (boundaryDrawingMode)
			{
				case InputMode.BoundaryDrawing:
				case InputMode.CircleDrawing:
				case InputMode.RectangleDrawing:
					break;
				default:
					throw new ArgumentException("Not a boundary drawing mode: " + boundaryDrawingMode.ToString());
			}

			// This is static state on the converter, shared by everything that reads it rather
			// than held per view model.
			InputModeToBooleanConverter.ActiveBoundaryDrawingGroupMode = boundaryDrawingMode;

			SelectedBoundaryDrawingModeHeader = GetHeaderForInputMode(boundaryDrawingMode);
			BoundaryDrawingIconPath = GetIconPathForInputMode(boundaryDrawingMode);
		}

		private void SetSelectedPolylineDrawingMode(InputMode polylineDrawingMode)
		{
			switch (polylineDrawingMode)
			{
				case InputMode.PolylineDrawing:
				case InputMode.ArcDrawing:
					// Polyline and arc are the only accepted modes. The assignments sit inside
					// that case, so any other mode throws before anything changes.
					InputModeToBooleanConverter.ActivePolylineDrawingGroupMode = polylineDrawingMode;
					SelectedPolylineDrawingModeHeader = GetHeaderForInputMode(polylineDrawingMode);
					PolylineDrawingIconPath = GetIconPathForInputMode(polylineDrawingMode);
					break;
				default:
					throw new ArgumentException("Not a polyline drawing mode: " + polylineDrawingMode.ToString());
			}
		}

		private void __ReceiveNotificationFrom_SlopeMapLens_IsActive_Of_LogicalState(bool isActive)
		{
			// The scope receives the flag that SetIsSlopeMapLensActive checks, together with this
			// view model, and is disposed right after the assignment. Its effect therefore covers
			// only this one value coming from the service.
			using (NoPropertyChangedPropagationScope.Activate(_mustPropagateIsSlopeMapLensActiveToService, this))
			{
				IsSlopeMapLensActive = isActive;
			}
		}

		private void __ReceiveNotificationFrom_TransparentLens_IsActive_Of_LogicalState(bool isActive)
		{
			using (NoPropertyChangedPropagationScope.Activate(_mustPropagateIsTransparentLensActiveToService, this))
			{
				IsTransparentLensActive = isActive;
			}
		}

		private void __ReceiveNotificationFrom_ElevationLens_IsActive_Of_LogicalState(bool isActive)
		{
			using (NoPropertyChangedPropagationScope.Activate(_mustPropagateIsElevationLensActiveToService, this))
			{
				IsElevationLensActive = isActive;
			}
		}

		private void __ReceiveNotificationFrom_DistanceSnapping_IsEnabled_Of_LogicalState(bool isEnabled)
		{
			using (NoPropertyChangedPropagationScope.Activate(_mustPropagateIsDistanceSnappingEnabledToService, this))
			{
				IsDistanceSnappingEnabled = isEnabled;
			}
		}

		private void __ReceiveNotificationFrom_PerpendicularSnapping_IsEnabled_Of_LogicalState(bool isEnabled)
		{
			using (NoPropertyChangedPropagationScope.Activate(_mustPropagateIsPerpendicularSnappingEnabledToService, this))
			{
				IsPerpendicularSnappingEnabled = isEnabled;
			}
		}

		// The ribbon's drawing buttons run the handlers below.
		public ICommand ___DrawBoundaryCommand => new RelayCommand(Execute___DrawBoundaryCommand);
		/// <summary>
		/// Each of these getters builds a new RelayCommand on every read. The five drawing commands
		/// differ only in the mode they pass to the dropdown setters.
		/// </summary>
		public ICommand ___DrawCircleCommand => new RelayCommand(Execute___DrawCircleCommand);
		public ICommand ___DrawRectangleCommand => new RelayCommand(Execute___DrawRectangleCommand);
		public ICommand ___DrawPolylineCommand => new RelayCommand(Execute___DrawPolylineCommand);
		public ICommand ___DrawArcCommand => new RelayCommand(Execute___DrawArcCommand);
		public ICommand ___EnableAdaptiveTransparencyCommand => new RelayCommand(Execute___EnableAdaptiveTransparencyCommand);

		private void Execute___DrawBoundaryCommand()
		{
			// Boundary, circle and rectangle take the boundary dropdown path, while polyline and
			// arc take the polyline path below.
			SetBoundaryDrawingModeFromDropdown(InputMode.BoundaryDrawing);
		}

		private void Execute___DrawCircleCommand()
		{
			SetBoundaryDrawingModeFromDropdown(InputMode.CircleDrawing);
		}

		private void Execute___DrawRectangleCommand()
		{
			SetBoundaryDrawingModeFromDropdown(InputMode.RectangleDrawing);
		}

		private void Execute___DrawPolylineCommand()
		{
			SetPolylineDrawingModeFromDropdown(InputMode.PolylineDrawing);
		}

		private void Execute___DrawArcCommand()
		{
			SetPolylineDrawingModeFromDropdown(InputMode.ArcDrawing);
		}

		private void Execute___EnableAdaptiveTransparencyCommand()
		{
			// The task from ResetLensSettings is discarded, so the command returns at once and
			// this method never observes its completion or any exception from it.
			_ = _userTerrainLensService.ResetLensSettings();
		}
	}
}
