/*
 * Holds the inputs of the transform tools in the units the display uses, and hands them to an
 * ISurfaceSimplifier when a command runs. The constructor fills the enum choice lists, writes
 * default inputs and then subscribes to tool permission observables, whose booleans are copied
 * into flags a view can bind to. When the display measurement system changes, the current inputs
 * are converted from the old units to the new ones, and the bounds and display formats are
 * rebuilt. A project reset writes the defaults again, and foot-based length units get their own
 * defaults and ranges.
 */
using System.Windows.Input;
using System;
using System.Collections.Generic;

using PostSharp.Patterns.Model;

using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.Common.Toolkit.Enum;
using DorveTo.Core.Common.Toolkit.Observable;
using DorveTo.Core.WPF.ViewModel.Helper;
using DorveTo.Core.WPF.ViewModel.Contract;
using DorveTo.Core.WPF.ViewModel.Infrastructure;
using DorveTo.Engine.Feature.Contract.Feature.Transform;
using DorveTo.Vs.Engine.Feature.Contract.Transform;

namespace DorveTo.Vs.WPF.ViewModel.Transform {
    [NotifyPropertyChanged]
    partial class TransformViewModel: InputModeViewModelBase {
        /// <summary>
        /// Custom numeric format templates whose {0} slot receives a unit abbreviation, so with an
        /// abbreviation of m the one-decimal template becomes 0.0 m.
        /// </summary>
        private const string TwoDecimalWithUnitDisplayFormatTemplate = "0.00 {0}";
        private const string OneDecimalWithUnitDisplayFormatTemplate = "0.0 {0}";

        /// <summary>
        /// Every command handler below calls this service, so all densify, simplify, boundary,
        /// apply and cancel actions go through it.
        /// </summary>
        private readonly ISurfaceSimplifier _userTransformService;

        /// <summary>
        /// Written only by OnDisplayMeasurementSystemChanged, which fills it from the one-decimal
        /// template and the length unit abbreviation.
        /// </summary>
        public string DensifyElasticityDisplayFormat { get; private set; }

        public string SimplifyAreaDisplayFormat { get; private set; }

        /// <summary>
        /// The sampling interval format uses one decimal, while the along and across distance
        /// formats use two.
        /// </summary>
        [SafeForDependencyAnalysis]
        public string DensifyRegularIntervalDisplayFormat { get; private set; }

        [SafeForDependencyAnalysis]
        public string AlongDistanceForDisplayFormat { get; private set; }

        [SafeForDependencyAnalysis]
        public string AcrossDistanceForDisplayFormat { get; private set; }

        /// <summary>
        /// True for Regular and LowPass, the two densify types whose apply step sends
        /// RegularSamplingIntervalForDisplay, while BreakPoints sends the elasticity value instead.
        /// </summary>
        public bool IsDensifySamplingIntervalVisible => SelectedDensifyType == DensifyType.Regular || SelectedDensifyType == DensifyType.LowPass;

        /// <summary>
        /// Each flag here is written only by its matching handler further down, which stores the
        /// latest boolean it receives.
        /// </summary>
        public bool AllowsDensify { get; private set; }

        public bool AllowsSimplify { get; private set; }

        public bool AllowsMovingToTerrain { get; private set; }

        public bool AllowsMergePolylines { get; private set; }

        public bool AllowsConvertToBoundary { get; private set; }

        public bool AllowsCrossSections { get; private set; }

        public bool SelectionAllowsForSplitting { get; private set; }

        public bool AllowsMergePoints { get; private set; }

        /// <summary>
        /// Decides which service call OnApplyDensifyCommand makes and, through
        /// IsDensifySamplingIntervalVisible, whether the interval input is shown.
        /// </summary>
        public DensifyType SelectedDensifyType { get; set; }

        public SimplifyType SelectedSimplifyType { get; set; }

        /// <summary>
        /// Bounds are in display units: 0.1 to 30 for foot units and 0.01 to 10 otherwise, both set
        /// when the measurement system changes.
        /// </summary>
        public double DensifyElasticityMinimumForDisplay { get; private set; }

        public double DensifyElasticityMaximumForDisplay { get; private set; }

        public double SimplifyAreaMinimumForDisplay { get; private set; }

        public double SimplifyAreaMaximumForDisplay { get; private set; }

        /// <summary>
        /// The range is 1 to 300 in foot units and 0.1 to 100 otherwise.
        /// </summary>
        public double RegularSamplingIntervalMinimumForDisplay { get; private set; }

        public double RegularSamplingIntervalMaximumForDisplay { get; private set; }

        /// <summary>
        /// Input values are kept in display units, and the command handlers pass them to the
        /// service unconverted.
        /// </summary>
        public double DensifyElasticityForDisplay { get; set; }

        public double SimplifyAreaForDisplay { get; set; }

        public double RegularSamplingIntervalForDisplay { get; set; }

        public double AlongDistanceForDisplay { get; set; }

        public double AcrossDistanceForDisplay { get; set; }

        [SafeForDependencyAnalysis]
        /// <summary>Follows what the selection allows; the inputs start at the project defaults.</summary>
        public TransformViewModel(IViewModelObservables viewModelObservables, IViewModelInputModeKeeper viewModelInputModeKeeper,
            ISurfaceSimplifier userTransformService, IToolPermissions toolPermissions)
            : base(viewModelObservables, viewModelInputModeKeeper, true) {
            _userTransformService = userTransformService;
            // The choice lists are built once here with application culture descriptions, and the
            // get-only properties never refresh them.
            AvailableDensifyTypes = EnumL10NDescriptionFacade.GetAllValuesAndL10NDescriptions<DensifyType>(CultureHelper.GetApplicationCulture());
            AvailableSimplifyTypes = EnumL10NDescriptionFacade.GetAllValuesAndL10NDescriptions<SimplifyType>(CultureHelper.GetApplicationCulture());
            SetDefaultsToInput();

            // Each subscription routes one permission stream to the handler that copies its
            // boolean into the matching flag: merge polylines, convert to boundary, cross
            // sections, split, and merge points.
            toolPermissions.AllowsMergePolylines.Subscribe(OnSelectionChangedForPolyline);
            toolPermissions.AllowsConvertToBoundary.Subscribe(OnSelectionChangedForPolygon);
            toolPermissions.AllowsCrossSections.Subscribe(OnSelectionChangedForRoad);
            toolPermissions.ObserveAllowsSplit().Subscribe(OnSelectionChangedForRoadWithPoint);
            toolPermissions.ObserveAllowsMerge().Subscribe(OnSelectionChangedForPoint);
        }

        /// <summary>A project that starts gets the default inputs.</summary>
        protected override void ResetToDefaultForProject() {
            SetDefaultsToInput();
        }

        public IEnumerable<EnumValueDescription<DensifyType>> AvailableDensifyTypes { get; }

        public IEnumerable<EnumValueDescription<SimplifyType>> AvailableSimplifyTypes { get; }

        protected override void OnDisplayMeasurementSystemChanged(UnitSet? oldMeasurementSystem, UnitSet? newMeasurementSystem) {
            // The current values are captured first, and if either the old or the new system is
            // missing they are kept as they are, with no conversion.
            var valueForCalc = DensifyElasticityForDisplay;
            var valueForCalcRegular = RegularSamplingIntervalForDisplay;
            var valueForCalcSimplify = SimplifyAreaForDisplay;
            var valueForCalcAlong = AlongDistanceForDisplay;
            var valueForCalcAcross = AcrossDistanceForDisplay;
            if (oldMeasurementSystem != null && newMeasurementSystem != null) {
                // Lengths are converted with LengthUnit and the simplify area with AreaUnit, so
                // the area value is scaled by the area conversion, not the length one.
                valueForCalc = MeasurementSystemHelper.Convert(DensifyElasticityForDisplay, oldMeasurementSystem.Value.LengthUnit, newMeasurementSystem.Value.LengthUnit);
                valueForCalcRegular = MeasurementSystemHelper.Convert(RegularSamplingIntervalForDisplay, oldMeasurementSystem.Value.LengthUnit, newMeasurementSystem.Value.LengthUnit);
                valueForCalcSimplify = MeasurementSystemHelper.Convert(SimplifyAreaForDisplay, oldMeasurementSystem.Value.AreaUnit, newMeasurementSystem.Value.AreaUnit);
                valueForCalcAlong = MeasurementSystemHelper.Convert(AlongDistanceForDisplay, oldMeasurementSystem.Value.LengthUnit, newMeasurementSystem.Value.LengthUnit);
                valueForCalcAcross = MeasurementSystemHelper.Convert(AcrossDistanceForDisplay, oldMeasurementSystem.Value.LengthUnit, newMeasurementSystem.Value.LengthUnit);
            }

            // With no new system the abbreviation is empty, so a format reads just 0.0 followed by
            // a space.
            var abbreviationOfLengthUnit = newMeasurementSystem == null
                                               ? string.Empty
                                               : MeasurementSystemHelper.Abbreviation(newMeasurementSystem.Value.LengthUnit);

            var abbreviationOfArea = newMeasurementSystem == null
                                         ? string.Empty
                                         : MeasurementSystemHelper.Abbreviation(newMeasurementSystem.Value.AreaUnit);

            // The bounds depend only on whether the displayed length unit is a foot kind, and the
            // converted values are not clamped into them here.
            var displayInFoot = IsDisplayedInFoot();

            DensifyElasticityMinimumForDisplay = displayInFoot ? 0.1 : 0.01;
            DensifyElasticityMaximumForDisplay = displayInFoot ? 30 : 10;
            DensifyElasticityDisplayFormat = string.Format(OneDecimalWithUnitDisplayFormatTemplate, abbreviationOfLengthUnit);
            // Each value is written after its bounds and format, so the new range is already in
            // place when the value changes.
            DensifyElasticityForDisplay = valueForCalc;

            SimplifyAreaMinimumForDisplay = displayInFoot ? 0.1 : 0.01;
            SimplifyAreaMaximumForDisplay = displayInFoot ? 3000 : 1000;
            SimplifyAreaDisplayFormat = string.Format(OneDecimalWithUnitDisplayFormatTemplate, abbreviationOfArea);
            SimplifyAreaForDisplay = valueForCalcSimplify;

            // For example, switching to foot units moves this range from 0.1–100 to 1–300.
            RegularSamplingIntervalMinimumForDisplay = displayInFoot ? 1 : 0.1;
            RegularSamplingIntervalMaximumForDisplay = displayInFoot ? 300 : 100;
            DensifyRegularIntervalDisplayFormat = string.Format(OneDecimalWithUnitDisplayFormatTemplate, abbreviationOfLengthUnit);
            RegularSamplingIntervalForDisplay = valueForCalcRegular;

            // The along and across distances show two decimals and have no bounds properties.
            AlongDistanceForDisplayFormat = string.Format(TwoDecimalWithUnitDisplayFormatTemplate, abbreviationOfLengthUnit);
            AlongDistanceForDisplay = valueForCalcAlong;
            AcrossDistanceForDisplayFormat = string.Format(TwoDecimalWithUnitDisplayFormatTemplate, abbreviationOfLengthUnit);
            AcrossDistanceForDisplay = valueForCalcAcross;
        }

        /// <summary>
        /// Both helpers take the default increment table and precision from IncrementHelper and
        /// step the given interval up, or down in GetDecrement, through that table.
        /// </summary>
        private double GetIncrement(double interval) {
            var (intervalIncrementValues, precision) = IncrementHelper.GetDefaultIncrementValues();
            return IncrementHelper.GetIncrement(intervalIncrementValues, precision, interval, true);
        }

        private double GetDecrement(double interval) {
            var (intervalIncrementValues, precision) = IncrementHelper.GetDefaultIncrementValues();
            return IncrementHelper.GetDecrement(intervalIncrementValues, precision, interval, true);
        }

        /// <summary>
        /// In foot units the defaults are 1.0 for elasticity, area and interval and 30 for both
        /// distances; otherwise they are 0.5 and 10. With no measurement system set, the non-foot
        /// values apply.
        /// </summary>
        private void SetDefaultsToInput() {
            var displayInFoot = IsDisplayedInFoot();

            DensifyElasticityForDisplay = displayInFoot ? 1.0 : 0.5;
            SimplifyAreaForDisplay = displayInFoot ? 1.0 : 0.5;
            RegularSamplingIntervalForDisplay = displayInFoot ? 1.0 : 0.5;
            AlongDistanceForDisplay = displayInFoot ? 30 : 10;
            AcrossDistanceForDisplay = displayInFoot ? 30 : 10;
        }

        /// <summary>
        /// Returns true only for Foot or USSurveyFoot, so a missing measurement system or any other
        /// length unit gives false.
        /// </summary>
        private bool IsDisplayedInFoot() {
            UnitSet? displayedMeasurementSystem = DisplayedMeasurementSystem;
            if (displayedMeasurementSystem != null) {
                if (displayedMeasurementSystem.Value.LengthUnit == LengthUnit.Foot) {
                    return true;
                }

                displayedMeasurementSystem = DisplayedMeasurementSystem;
                if (displayedMeasurementSystem.Value.LengthUnit == LengthUnit.USSurveyFoot) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Each handler from here down stores the boolean it receives into one property, which the
        /// NotifyPropertyChanged weaving then reports to bindings.
        /// </summary>
        private void OnDensifyAllowedChanged(bool allowed) {
            AllowsDensify = allowed;
        }

        private void OnSimplifyAllowedChanged(bool allowed) {
            AllowsSimplify = allowed;
        }

        private void OnMovingToTerrainAllowedChanged(bool allowed) {
            AllowsMovingToTerrain = allowed;
        }

        private void OnSelectionChangedForPolyline(bool availableSelectionExsits) {
            AllowsMergePolylines = availableSelectionExsits;
        }

        private void OnSelectionChangedForPolygon(bool availableSelectionExsits) {
            AllowsConvertToBoundary = availableSelectionExsits;
        }

        private void OnSelectionChangedForRoad(bool availableSelectionExsits) {
            AllowsCrossSections = availableSelectionExsits;
        }

        private void OnSelectionChangedForRoadWithPoint(bool selectionAllowsForSplitting) {
            SelectionAllowsForSplitting = selectionAllowsForSplitting;
        }

        private void OnSelectionChangedForPoint(bool availableSelectionExsits) {
            AllowsMergePoints = availableSelectionExsits;
        }

        /// <summary>
        /// Ignores the signal value and runs the same default reset as a project start.
        /// </summary>
        private void ResetToDefaultForProject(ObservableBoolean signal) {
            ResetToDefaultForProject();
        }

        // The ribbon's transform buttons run the handlers below.
        public ICommand ApplyDensifyCommand => new RelayCommand(OnApplyDensifyCommand);
        /// <summary>
        /// Each getter builds a new RelayCommand on every read, so a binding that reads the
        /// property again gets a different instance.
        /// </summary>
        public ICommand ApplySimplifyCommand => new RelayCommand(OnApplySimplifyCommand);
        public ICommand RunSimplificationCommand => new RelayCommand(OnRunSimplificationCommand);
        public ICommand CancelCommand => new RelayCommand(OnCancelCommand);
        public ICommand ExecuteCommand => new RelayCommand(OnExecuteCommand);
        public ICommand ApplyCommand => new RelayCommand(OnApplyCommand);

        private async void OnApplyDensifyCommand() {
            // Regular sends the interval to SetTopAsync and LowPass sends the same interval to
            // SetBottomAsync. BreakPoints sends the elasticity to SetSpacingAsync, and any other
            // value throws ArgumentOutOfRangeException.
            switch (SelectedDensifyType) {
                case DensifyType.Regular:
                    await _userTransformService.SetTopAsync(RegularSamplingIntervalForDisplay);
                    break;
                case DensifyType.LowPass:
                    await _userTransformService.SetBottomAsync(RegularSamplingIntervalForDisplay);
                    break;
                case DensifyType.BreakPoints:
                    await _userTransformService.SetSpacingAsync(DensifyElasticityForDisplay);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private async void OnApplySimplifyCommand() {
            // Sends the chosen simplify type together with the area value in display units.
            await _userTransformService.SimplifyAsync(SelectedSimplifyType, SimplifyAreaForDisplay);
        }

        private async void OnRunSimplificationCommand() {
            // No input values are passed, only the call itself.
            await _userTransformService.RunSimplificationAsync();
        }

        private async void OnCancelCommand() {
            await _userTransformService.CancelAsync();
        }

        private async void OnExecuteCommand() {
            // ExecuteCommand leads here and requests the boundary conversion with no arguments.
            await _userTransformService.ConvertToBoundaryAsync();
        }

        private async void OnApplyCommand() {
            // ApplyCommand leads here and calls ApplyAsync with no arguments.
            await _userTransformService.ApplyAsync();
        }
    }
}
