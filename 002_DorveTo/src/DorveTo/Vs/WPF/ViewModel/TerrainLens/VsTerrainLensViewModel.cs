/*
 * Keeps the terrain lens panel of the WPF view in step with the terrain lens settings service in
 * both directions. User edits arrive through the property setters, which store the value in a
 * backing field and then hand it to a send or handler method; the six lens toggles do so only
 * while their PropagationFlag is up. Values the service reports come in through the change streams
 * subscribed in the constructor. The Dispatched async methods at the end push single settings to
 * ILensSettings. Palettes are strings in the view and enums in the service, converted by four
 * switch helpers, and the slope threshold is kept as a percentage but sent as an angle.
 */
using PostSharp.Patterns.Model;
using PostSharp.Patterns.Threading;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Domain.TerrainLens;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.WPF.Common.Color;
using DorveTo.Core.WPF.ViewModel.Contract;
using DorveTo.Core.WPF.ViewModel.Infrastructure;
using System;
using System.Windows.Media;

namespace DorveTo.Vs.WPF.ViewModel.TerrainLens
{
    [NotifyPropertyChanged]
    internal partial class VsTerrainLensViewModel : ViewModelBase
    {
        #region Properties

        // Initial values.
        private const string DistanceDisplayFormatTemplate = "0.00 {0}";
        /// <summary>
        /// Palette names held by the view are the enum member names: this constant spells Palette1
        /// and nameof spells Palette2, so the two elevation helpers below map either member to a
        /// string and back unchanged.
        /// </summary>
        private const string DefaultElevationColorPalette = "Palette1";
        /// <summary>
        /// The default has the same text as the Continuous constant, so a start-up selection
        /// resolves to SlopeSteepnessColorPalette.Continuous in GetSlopeColorPaletteForString.
        /// </summary>
        private const string DefaultSlopeSteepnessColorPalette = "Continuous";
        private const string ContinuousSlopeSteepnessColorPalette = "Continuous";
        private const string DiscreteSlopeSteepnessColorPalette = "Discrete";

        /// <summary>
        /// Target of each Dispatched send method below. In this file it is only written to; service
        /// state comes back through the ITerrainLensChanges streams instead.
        /// </summary>
        private readonly ILensSettings _userTerrainLensService;
        /// <summary>
        /// The flags are tested as plain bools in the setters and handed to
        /// NoPropertyChangedPropagationScope.Activate in the constructor. The constructor raises
        /// every one of them before InitializeViewModel or any subscription can reach a setter.
        /// </summary>
        private readonly PropagationFlag _mustPropagateSlopeThresholdToService;

        private readonly PropagationFlag _mustPropagateIsSlopeMapLensActiveToService;
        private readonly PropagationFlag _mustPropagateIsHeightMapLensActiveToService;
        private readonly PropagationFlag _mustPropagateIsTransparentLensActiveToService;
        private readonly PropagationFlag _mustPropagateIsSlopeDirectionLensActiveToService;
        private readonly PropagationFlag _mustPropagateIsContourMapLensActiveToService;
        private readonly PropagationFlag _mustPropagateIsGraticuleLensActiveToService;
        private readonly PropagationFlag _mustPropagateHeightMapMinMaxToService;
        private readonly PropagationFlag _mustPropagateElevationColorPaletteToService;
        private readonly PropagationFlag _mustPropagateSlopeColorPaletteToService;
        private readonly PropagationFlag _mustPropagateContourIntervalToService;
        private readonly PropagationFlag _mustPropagateGraticuleIntervalToService;
        private readonly PropagationFlag _mustPropagateUseDynamicContourIntervalToService;

        private readonly PropagationFlag _mustPropagateAutoUpdateMinimumElevationToService;
        private readonly PropagationFlag _mustPropagateAutoUpdateMaximumElevationToService;

        private readonly PropagationFlag _mustPropagateSlopeDirectionArrowColorToService;
        private readonly PropagationFlag _mustPropagateMajorContourColorToService;
        private readonly PropagationFlag _mustPropagateMinorContourColorToService;
        private readonly PropagationFlag _mustPropagateGraticuleColorToService;

        public override bool IsEnabled
        {
            // Derived and read-only: true only while a normal project run is in progress and the
            // app is not busy at the same time.
            get { return (IsInNormalProjectRun && !IsAppBusy); }
        }

        /// <summary>
        /// The initializer runs once per instance and the getter always returns that same 22-entry
        /// array, so a write to an element is seen by every reader of the property.
        /// </summary>
        public Color[] PresetDrawColors { get; } = { Colors.Black, Colors.White, Colors.Gray, Colors.Red, Colors.Orange, Colors.Yellow, Colors.Lime, Colors.Aqua, Colors.Blue, Colors.Indigo, Colors.DeepPink, Colors.MediumVioletRed, Colors.Brown, Colors.GreenYellow, Colors.LightSkyBlue, Colors.Purple, Colors.Magenta, Colors.Pink, Colors.Chocolate, Colors.RosyBrown, Colors.Teal, Colors.Silver };

        /// <summary>
        /// SafeForDependencyAnalysis makes PostSharp's NotifyPropertyChanged aspect accept this
        /// member without validating its code, instead of reporting it as a dependency it cannot
        /// analyze.
        /// </summary>
        [SafeForDependencyAnalysis]
        public string ContourIntervalDisplayFormat { get; set; }
        [SafeForDependencyAnalysis]
        public string SelectedElevationColorPalette
        {
            get => elevationColorPalette;
            // The field is written before the send call, so the send path and any getter it reads
            // already see the new name. No flag is checked here, unlike the lens toggles further
            // down.
            set { elevationColorPalette = value; SendElevationLensColorPaletteToServiceAsync(value); }
        }
        [SafeForDependencyAnalysis]
        public string SelectedSlopeSteepnessColorPalette
        {
            get => selectedSlopeSteepnessColorPaletteName;
            // SetActiveSlopeSteepnessThresholdDegrees reads this property when it runs, so the
            // name stored here is what accompanies a later threshold change.
            set { selectedSlopeSteepnessColorPaletteName = value; SendSlopeColorPaletteToServiceAsync(value); }
        }

        // Each lens and setting below is sent to the service when the user changes it, unless its
        // flag is down because the value came from the service (the Set… methods of the pieces).
        public bool IsHeightMapLensActive
        {
            get => isHeightMapLensActive;
            // The value is stored even when the flag is down, so a service report updates the
            // check box without a round trip back to SetShowShading.
            set { isHeightMapLensActive = value; if (_mustPropagateIsHeightMapLensActiveToService) SetIsHeightMapLensActive(value); }
        }

        public bool IsSlopeMapLensActive
        {
            get => isSlopeMapLensActive;
            set { isSlopeMapLensActive = value; if (_mustPropagateIsSlopeMapLensActiveToService) SetIsSlopeMapLensActive(value); }
        }

        public bool IsSlopeDirectionLensActive
        {
            get => isSlopeDirectionLensActive;
            set { isSlopeDirectionLensActive = value; if (_mustPropagateIsSlopeDirectionLensActiveToService) SetIsSlopeDirectionLensActive(value); }
        }

        public bool IsContourMapLensActive
        {
            get => isContourMapLensActive;
            set { isContourMapLensActive = value; if (_mustPropagateIsContourMapLensActiveToService) SetIsContourMapLensActive(value); }
        }

        public bool IsGraticuleLensActive
        {
            get => showSlopeBands;
            // The getter and setter use the showSlopeBands field, and the value reaches the
            // service through SetGraticuleLensActive's call to SetShowGrid.
            set { showSlopeBands = value; if (_mustPropagateIsGraticuleLensActiveToService) SetIsGraticuleLensActive(value); }
        }

        public bool IsTransparentLensActive
        {
            get => isTransparentLensActive;
            set { isTransparentLensActive = value; if (_mustPropagateIsTransparentLensActiveToService) SetIsTransparentLensActive(value); }
        }

        public double SelectedSlopeSteepnessThresholdPercentage
        {
            get => contourInterval3;
            // Kept as a percentage; SlopeThresholdDecrement is derived from it, and the Dispatched
            // methods turn it into an angle only when they call the service.
            set { contourInterval3 = value; SendSlopeThresholdToServicAsync(value); }
        }

        public double ContourIntervalForDisplay
        {
            get => contourIntervalValue;
            set { contourIntervalValue = value; SendContourIntervalToServiceAsync(value); }
        }

        public double HeightMapMinimumForDisplay
        {
            get => contourOpacity;
            set { contourOpacity = value; SendMinimumElevationToServiceAsync(value); }
        }

        public double HeightMapMaximumForDisplay
        {
            get => contourLineWidth;
            set { contourLineWidth = value; SendMaximumElevationToServiceAsync(value); }
        }

        public double GraticuleIntervalForDisplay
        {
            get => contourInterval2;
            set { contourInterval2 = value; SetGraticuleInterval(value); }
        }

        public bool UseUserContourInterval
        {
            get => useUserContourInterval;
            set { useUserContourInterval = value; HandleTargetOfLocalCopyOfDisplayedUseDynamicContourIntervalChanged(value); }
        }

        public bool EnableCustomMinimum
        {
            get => isCustomMinimumEnabled;
            set { isCustomMinimumEnabled = value; SetAutoUpdateMinimumElevation(value); }
        }

        public bool EnableCustomMaximum
        {
            get => isAutoUpdateMinimumEnabled;
            set { isAutoUpdateMinimumEnabled = value; SendResetMaximumElevationToServiceAsync(value); }
        }

        public Color SlopeDirectionArrowColor
        {
            get => slopeDirectionArrowColor;
            set { slopeDirectionArrowColor = value; HandleTargetOfLocalCopyOfDisplayedSlopeDirectionArrowColorChanged(value); }
        }

        public Color MajorContourColor
        {
            get => majorContourColor;
            set { majorContourColor = value; HandleTargetOfLocalCopyOfDisplayedMajorContourColorChanged(value); }
        }

        public Color MinorContourColor
        {
            get => minorContourColor;
            set { minorContourColor = value; HandleTargetOfLocalCopyOfDisplayedMinorContourColorChanged(value); }
        }

        public Color GraticuleColor
        {
            get => flatColor;
            set { flatColor = value; SetGraticuleColor(value); }
        }

        /// <summary>The threshold can be set while the slope map lens is on.</summary>
        public bool SlopeSteepnessThresholdIsEnabled { get; private set; }

        /// <summary>The slope palettes come with the Ridge tier and above.</summary>
        public bool SlopeSteepnessPaletteIsEnabled { get; private set; }

        /// <summary>
        /// Step for lowering the threshold: the fractional part when there is one, otherwise a
        /// whole unit.
        /// </summary>
        [SafeForDependencyAnalysis]
        public double SlopeThresholdDecrement
        {
            get
            {
                // For 12.5, 12.5 % 1 is 0.5, so one step lands on 12. For 12 the remainder is 0,
                // not above float.Epsilon, so the step is 1.0. A negative value such as -2.5 gives
                // -0.5 from the C# remainder and also falls back to 1.0.
                return SelectedSlopeSteepnessThresholdPercentage % 1 > float.Epsilon ? SelectedSlopeSteepnessThresholdPercentage % 1 : 1.0;
            }
        }

        public string GraticuleIntervalDisplayFormat { get; set; }

        [SafeForDependencyAnalysis]
        public string HeightMapMinMaxFormat { get; set; }

        /// <summary>
        /// Returns the contour interval minimum to display in the app: 0.05 (meters), 0.1 (feet).
        /// </summary>
        /// <remarks>
        /// US Survey Foot is also included alongside Feet.
        /// </remarks>
        [SafeForDependencyAnalysis]
        public double ContourIntervalMinimumForDisplay
        {
            get
            {
                // IsDisplayedInFoot is false while no measurement system has been recorded, so the
                // metric minimum of 0.05 applies until OnDisplayMeasurementSystemChanged supplies
                // one.
                return IsDisplayedInFoot() ? 0.1 : 0.05;
            }
        }

        #endregion Properties

        // Backing state of the properties above and of the pass-through properties of the pieces.
        private UnitSet? localCopyOfDisplayedMeasurementSystem;
        private Color[] elevationPaletteColors;
        private string elevationColorPalette, selectedSlopeSteepnessColorPaletteName, contourIntervalFormat, legendTitle, elevationUnitLabel;
        private bool useUserContourInterval, isHeightMapLensActive, isSlopeMapLensActive, isContourMapLensActive, isTransparentLensActive, isSlopeDirectionLensActive, showSlopeBands;
        private bool isCustomMinimumEnabled, isAutoUpdateMinimumEnabled, isHeightMapMinMaxVisible, isDisplayedInFoot;
        private double contourIntervalValue, contourInterval2, contourInterval3, contourOpacity, contourLineWidth;
        private Color slopeDirectionArrowColor, majorContourColor, minorContourColor, flatColor;

        /// <summary>
        /// Follows the terrain lens service: each value it reports is shown without being sent back
        /// (the Set… methods lower the matching flag). The graticule lens has no stream of its own.
        /// </summary>
        public VsTerrainLensViewModel(IViewModelObservables viewModelObservables, ILensSettings userTerrainLensService, ITerrainLensChanges terrainLensChanges)
            : base(viewModelObservables, false)
        {
            // All flags start raised so that user edits are sent. They must be set before the
            // scopes and InitializeViewModel below use them.
            _userTerrainLensService = userTerrainLensService;
            _mustPropagateSlopeThresholdToService = true;
            _mustPropagateIsSlopeMapLensActiveToService = true;
            _mustPropagateIsHeightMapLensActiveToService = true;
            _mustPropagateIsTransparentLensActiveToService = true;
            _mustPropagateIsSlopeDirectionLensActiveToService = true;
            _mustPropagateIsContourMapLensActiveToService = true;
            _mustPropagateIsGraticuleLensActiveToService = true;
            _mustPropagateHeightMapMinMaxToService = true;
            _mustPropagateElevationColorPaletteToService = true;
            _mustPropagateSlopeColorPaletteToService = true;
            _mustPropagateContourIntervalToService = true;
            _mustPropagateGraticuleIntervalToService = true;
            _mustPropagateUseDynamicContourIntervalToService = true;
            _mustPropagateAutoUpdateMinimumElevationToService = true;
            _mustPropagateAutoUpdateMaximumElevationToService = true;
            _mustPropagateSlopeDirectionArrowColorToService = true;
            _mustPropagateMajorContourColorToService = true;
            _mustPropagateMinorContourColorToService = true;
            _mustPropagateGraticuleColorToService = true;

            // The start-up values are the view's own and are not sent.
            using (NoPropertyChangedPropagationScope.Activate(_mustPropagateElevationColorPaletteToService))
            using (NoPropertyChangedPropagationScope.Activate(_mustPropagateSlopeColorPaletteToService))
            using (NoPropertyChangedPropagationScope.Activate(_mustPropagateSlopeThresholdToService))
            {
                // Assigns the two palette names, a zero threshold and the contour format. The
                // three scopes around it cover the three settings it assigns that have a send
                // path.
                InitializeViewModel();
            }

            // Each service stream feeds a Set… method of its own; the stream names differ from the
            // view's property names (IsSelectedChanges feeds SetHeightMapLensActive,
            // OpacityChanges feeds the height map minimum). Subscribing after InitializeViewModel
            // lets any value delivered on subscription overwrite the start-up defaults rather than
            // be overwritten by them.
            terrainLensChanges.IsSelectedChanges().Subscribe(SetHeightMapLensActive);
            terrainLensChanges.IsLockedChanges().Subscribe(SetSlopeMapLensActive);
            terrainLensChanges.IsHighlightedChanges().Subscribe(SetSlopeDirectionLensActive);
            terrainLensChanges.IsActiveChanges().Subscribe(SetContourMapLensActive);
            terrainLensChanges.IsVisibleChanges().Subscribe(SetTransparentLensActive);
            terrainLensChanges.OpacityChanges().Subscribe(SetHeightMapMinimumForDisplay);
            terrainLensChanges.ScaleChanges().Subscribe(SetHeightMapMaximumForDisplay);
            terrainLensChanges.MinimumChanges().Subscribe(SetContourIntervalForDisplay);
            terrainLensChanges.MaximumChanges().Subscribe(SetGraticuleIntervalForDisplay);
            terrainLensChanges.IsAutoRangeChanges().Subscribe(SetEnableCustomMinimum);
            terrainLensChanges.IsCappedChanges().Subscribe(SetEnableCustomMaximum);
            terrainLensChanges.IsGridChanges().Subscribe(SetUseUserContourInterval);
            terrainLensChanges.StyleChanges().Subscribe(SetSlopeThresholdPercentage);
            terrainLensChanges.ElevationPaletteChanges().Subscribe(SetElevationColorPalette);
            terrainLensChanges.SlopePaletteChanges().Subscribe(SetSlopeColorPalette);
            terrainLensChanges.LowColorChanges().Subscribe(SetSlopeDirectionArrowColor2);
            terrainLensChanges.MidColorChanges().Subscribe(SetMajorContourColor2);
            terrainLensChanges.HighColorChanges().Subscribe(SetMinorContourColor2);
            terrainLensChanges.OutlineColorChanges().Subscribe(SetGraticuleColor2);
            // The GUI profile stream comes from the base observables passed to the constructor,
            // not from the lens service.
            viewModelObservables.ActiveGuiProfileObservable.Subscribe(UpdatePaletteEnabledForGuiProfile);
            // IsLockedChanges is subscribed a second time, so every lock value reaches both
            // SetSlopeMapLensActive and ApplyThresholdVisibility.
            terrainLensChanges.IsLockedChanges().Subscribe(ApplyThresholdVisibility);

            // Runs only after every flag, start-up value and subscription is in place.
            InitializeViewModelBase();
        }

        #region Event handlers

        /// <summary>
        /// Handles a switch of display unit system; either the old or the new system may be null.
        /// </summary>
        protected override void OnDisplayMeasurementSystemChanged(UnitSet? oldMeasurementSystem, UnitSet? newMeasurementSystem)
        {
            // Recorded first, so IsDisplayedInFoot and ContourIntervalMinimumForDisplay already
            // answer for the new unit while the converted values below are assigned.
            _localCopyOfDisplayedMeasurementSystem = newMeasurementSystem;

            // Conversion needs both a source and a target unit. When either is null the four
            // values stay as they are and only the formats below change.
            if (oldMeasurementSystem != null && newMeasurementSystem != null)
            {
                // Convert the measurement system for the interval values.
                ContourIntervalForDisplay = MeasurementSystemHelper.Convert(ContourIntervalForDisplay, oldMeasurementSystem.Value.LengthUnit, newMeasurementSystem.Value.LengthUnit);
                // Like the contour interval on the line above, each value is assigned through its
                // property setter and so takes the setter's send or handler path; the service
                // receives the converted number, not the old one.
                HeightMapMinimumForDisplay = MeasurementSystemHelper.Convert(HeightMapMinimumForDisplay, oldMeasurementSystem.Value.LengthUnit, newMeasurementSystem.Value.LengthUnit);
                HeightMapMaximumForDisplay = MeasurementSystemHelper.Convert(HeightMapMaximumForDisplay, oldMeasurementSystem.Value.LengthUnit, newMeasurementSystem.Value.LengthUnit);
                GraticuleIntervalForDisplay = MeasurementSystemHelper.Convert(GraticuleIntervalForDisplay, oldMeasurementSystem.Value.LengthUnit, newMeasurementSystem.Value.LengthUnit);
            }

            // Update the display settings: format.
            var prefix = newMeasurementSystem == null ? string.Empty : MeasurementSystemHelper.Abbreviation(newMeasurementSystem.Value.LengthUnit);
            // With a null system the abbreviation is empty and the format becomes "0.00 " with a
            // trailing space. Otherwise the abbreviation follows the two-decimal pattern as
            // literal text in the custom numeric format.
            var distanceDisplayFormat = string.Format(DistanceDisplayFormatTemplate, prefix);
            // One format string is shared by the contour interval, the graticule interval and the
            // height map range.
            ContourIntervalDisplayFormat = distanceDisplayFormat;
            GraticuleIntervalDisplayFormat = distanceDisplayFormat;
            HeightMapMinMaxFormat = distanceDisplayFormat;
        }

        #endregion Event handlers

        #region Methods

        /// <summary>
        /// Maps a service enum to the string the view binds. Any other value, such as an undefined
        /// integer cast to the enum, throws ArgumentOutOfRangeException.
        /// </summary>
        private static string GetElevationColorPaletteString(ElevationLensColorPalette palette)
        {
            switch (palette)
            {
                case ElevationLensColorPalette.Palette1:
                    return DefaultElevationColorPalette;
                case ElevationLensColorPalette.Palette2:
                    return nameof(ElevationLensColorPalette.Palette2);
                default:
                    throw new ArgumentOutOfRangeException(nameof(palette), palette, null);
            }
        }

        /// <summary>
        /// Inverse of the method above. A string switch compares with ordinal, case-sensitive
        /// equality, so "palette1" or a null name falls to the default branch and throws.
        /// </summary>
        private static ElevationLensColorPalette GetElevationColorPaletteForString(string palette)
        {
            switch (palette)
            {
                case DefaultElevationColorPalette:
                    return ElevationLensColorPalette.Palette1;
                case nameof(ElevationLensColorPalette.Palette2):
                    return ElevationLensColorPalette.Palette2;
                default:
                    throw new ArgumentOutOfRangeException(nameof(palette), palette, null);
            }
        }

        /// <summary>
        /// Same pattern for the slope palettes: Continuous and Discrete become their constants and
        /// any other value throws.
        /// </summary>
        private static string GetSlopeColorPaletteString(SlopeSteepnessColorPalette palette)
        {
            switch (palette)
            {
                case SlopeSteepnessColorPalette.Continuous:
                    return ContinuousSlopeSteepnessColorPalette;
                case SlopeSteepnessColorPalette.Discrete:
                    return DiscreteSlopeSteepnessColorPalette;
                default:
                    throw new ArgumentOutOfRangeException(nameof(palette), palette, null);
            }
        }

        /// <summary>
        /// Inverse of the method above; the default constant shares the Continuous text, so it
        /// takes the first branch. Null or differently cased names throw.
        /// </summary>
        private static SlopeSteepnessColorPalette GetSlopeColorPaletteForString(string palette)
        {
            switch (palette)
            {
                case ContinuousSlopeSteepnessColorPalette:
                    return SlopeSteepnessColorPalette.Continuous;
                case DiscreteSlopeSteepnessColorPalette:
                    return SlopeSteepnessColorPalette.Discrete;
                default:
                    throw new ArgumentOutOfRangeException(nameof(palette), palette, null);
            }
        }

        /// <summary>
        /// Turns a grade in percent into a ratio before building the angle: 100 percent becomes
        /// 1.0, 50 percent 0.5, and the start-up value of 0 becomes 0.
        /// </summary>
        private static Angle SlopePercentageToAngle(double slopePercentage)
        {
            return Angle.FromTangent(slopePercentage / 100.0);
        }

        /// <summary>
        /// Runs once from the constructor, inside the three no-propagation scopes.
        /// </summary>
        private void InitializeViewModel()
        {
            SelectedElevationColorPalette = DefaultElevationColorPalette;

            SelectedSlopeSteepnessColorPalette = DefaultSlopeSteepnessColorPalette;
            // Zero makes SlopeThresholdDecrement fall back to 1.0, since 0 % 1 is 0.
            SelectedSlopeSteepnessThresholdPercentage = 0;

            // DisplayMeasurementSystemChanged event will refresh this as well.
            var distanceDisplayFormat = string.Format(DistanceDisplayFormatTemplate, MeasurementSystemHelper.Abbreviation(DefaultMeasurementSystem.LengthUnit));
            // Only the contour format is seeded here; GraticuleIntervalDisplayFormat and
            // HeightMapMinMaxFormat are not set by this method.
            ContourIntervalDisplayFormat = distanceDisplayFormat;
        }

        // Methods below are called by event handlers; they invoke the view model to update the model.

        [Dispatched]
        private async void SetIsHeightMapLensActive(bool isActive)
        {
            // Each send method is async void and Dispatched, so PostSharp runs it through the
            // object's dispatcher. The caller cannot await it, and an exception from the service
            // call is raised on that context rather than returned to the property setter.
            await _userTerrainLensService.SetShowShading(isActive);
        }

        [Dispatched]
        private async void SetIsSlopeMapLensActive(bool isActive)
        {
            await _userTerrainLensService.SetShowSlope(isActive);
        }

        [Dispatched]
        private async void SetIsSlopeDirectionLensActive(bool isActive)
        {
            await _userTerrainLensService.SetShowWater(isActive);
        }

        [Dispatched]
        private async void SetIsContourMapLensActive(bool isActive)
        {
            await _userTerrainLensService.SetShowContours(isActive);
        }

        [Dispatched]
        private async void SetIsGraticuleLensActive(bool isActive)
        {
            await _userTerrainLensService.SetShowGrid(isActive);
        }

        /// <summary>
        /// The WPF Color is converted by the ToColor extension before it reaches SetLowColor; the
        /// two methods below do the same for SetMidColor and SetHighColor.
        /// </summary>
        [Dispatched]
        private async void SetSlopeDirectionArrowColor(Color color)
        {
            await _userTerrainLensService.SetLowColor(color.ToColor());
        }

        [Dispatched]
        private async void SetMajorContourColor(Color color)
        {
            await _userTerrainLensService.SetMidColor(color.ToColor());
        }

        [Dispatched]
        private async void SetMinorContourColor(Color color)
        {
            await _userTerrainLensService.SetHighColor(color.ToColor());
        }

        [Dispatched]
        private async void SetIsTransparentLensActive(bool isActive)
        {
            await _userTerrainLensService.SetShowOverlay(isActive);
        }

        /// <summary>
        /// The interval is passed as given, in whatever unit is displayed at the time; no
        /// conversion happens in this method.
        /// </summary>
        [Dispatched]
        private async void SetActiveContourInterval(double contourInterval)
        {
            await _userTerrainLensService.SetContourInterval(contourInterval);
        }

        [Dispatched]
        private async void SetUseDynamicContourInterval(bool useUserContourInterval)
        {
            // The parameter names the user interval; the service takes the dynamic interval, so
            // true (the user interval) is sent as false.
            await _userTerrainLensService.SetShowLegend(!useUserContourInterval);
        }

        [Dispatched]
        private async void SetActiveHeightMapMinimum(double minimum)
        {
            await _userTerrainLensService.SetScale(minimum);
        }

        [Dispatched]
        private async void SetActiveHeightMapMaximum(double maximum)
        {
            await _userTerrainLensService.SetOpacity(maximum);
        }

        [Dispatched]
        private async void SetAutoUpdateHeightMapMinimum(bool enableCustomMinimum)
        {
            // The service takes the automatic update, the opposite of a custom minimum.
            await _userTerrainLensService.SetInvertLighting(!enableCustomMinimum);
        }

        [Dispatched]
        private async void SetAutoUpdateHeightMapMaximum(bool enableCustomMaximum)
        {
            // Same inversion as the minimum: a custom maximum of true is sent to SetSmoothShading
            // as false, and false as true.
            await _userTerrainLensService.SetSmoothShading(!enableCustomMaximum);
        }

        [Dispatched]
        private async void SetActiveElevationColorPalette(string palette)
        {
            // An unknown palette name makes GetElevationColorPaletteForString throw inside this
            // async void method, before SetElevationPalette is called.
            await _userTerrainLensService.SetElevationPalette(GetElevationColorPaletteForString(palette));
        }

        [Dispatched]
        private async void SetActiveSlopeSteepnessColorPalette(string palette)
        {
            // The service takes palette and threshold in one call, so the current threshold is
            // read from the property and sent along. A 0 percent threshold goes as the angle built
            // from ratio 0.
            await _userTerrainLensService.SetSlopePalette(GetSlopeColorPaletteForString(palette), SlopePercentageToAngle(SelectedSlopeSteepnessThresholdPercentage).ToDegrees());
        }

        [Dispatched]
        private async void SetActiveSlopeSteepnessThresholdDegrees(double slopeSteepnessThresholdPercentage)
        {
            // The value passed in is a percentage and is converted to an angle before sending,
            // despite the Degrees in the method name; the palette goes with it in the same call.
            await _userTerrainLensService.SetSlopePalette(GetSlopeColorPaletteForString(SelectedSlopeSteepnessColorPalette), SlopePercentageToAngle(slopeSteepnessThresholdPercentage).ToDegrees());
        }

        /// <summary>
        /// True for both foot units; false for other length units and while no measurement system
        /// is known.
        /// </summary>
        private bool IsDisplayedInFoot()
        {
            // The null check comes first, so .Value is only read when a system has been recorded.
            return (_localCopyOfDisplayedMeasurementSystem != null &&
                (_localCopyOfDisplayedMeasurementSystem.Value.LengthUnit == LengthUnit.Foot ||
                 _localCopyOfDisplayedMeasurementSystem.Value.LengthUnit == LengthUnit.USSurveyFoot));
        }

        #endregion Methods
    }
}
