/*
 * Keeps a cut/fill map panel in step with the selected map items and the list of terrain states.
 * Three subscriptions set up in the constructor feed it: the state list and the current state
 * rebuild the reference-state choices, and each legend update fills the editable fields. When the
 * user edits a field, its setter stores the value and forwards it through CutFillMapFeatureService
 * to the selected items. Every assignment that comes from the legend, a unit change or a rebuilt
 * list runs inside NoPropertyChangedPropagationScope over _mustPropagateInfoToService. That is the
 * flag each forwarding method checks before it calls the service.
 */
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using PostSharp.Patterns.Model;
using PostSharp.Patterns.Threading;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using DorveTo.Core.Common.Domain.CutFillMap;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.WPF.ViewModel.Contract;
using DorveTo.Core.WPF.ViewModel.Infrastructure;

namespace DorveTo.Core.WPF.ViewModel.ViewModel {
    [NotifyPropertyChanged]
    internal partial class CutFillMapViewModel : ViewModelBase {
        /// <summary>
        /// Filled with the current length-unit abbreviation. An abbreviation X gives "0.00 X", and
        /// no unit system gives "0.00 " with a trailing space.
        /// </summary>
        private const string DistanceDisplayFormatTemplate = "0.00 {0}";
        private readonly CutFillMapFeatureService _cutFillMapFeatureService;
        /// <summary>
        /// Each Set...ForSelectedCutFillMapItems method reads this flag before calling the service.
        /// It starts true.
        /// </summary>
        private readonly PropagationFlag _mustPropagateInfoToService = true;
        /// <summary>
        /// Holds state id and name pairs in the order they arrive, copied from the latest
        /// StateItems emission.
        /// </summary>
        private IReadOnlyList<KeyValuePair<int, string>> _sortedStates;
        /// <summary>
        /// This state is left out of ReferenceStates, so the current state is never offered as its
        /// own reference.
        /// </summary>
        private int _activeStateId;

        /// <summary>
        /// Has no property setter, so writing it never reaches the service. It is set from the
        /// legend and rescaled when the unit system changes.
        /// </summary>
        private double _maxValueForMinDifferenceForDisplay;

        [SafeForDependencyAnalysis]
        public IEnumerable<Tuple<int, string>> ReferenceStates { get; private set; }

        /// <summary>
        /// Follows the cut/fill legend of the selected items and the terrain states that they can
        /// be compared with.
        /// </summary>
        public CutFillMapViewModel(IViewModelObservables viewModelObservables, CutFillMapFeatureService cutFillMapFeatureService,
            IStatusNotifier selectedCutFillMapItemsInfo, ITerrainStateQueries terrainStates)
            : base(viewModelObservables, true)
        {
            _cutFillMapFeatureService = cutFillMapFeatureService;
            _sortedStates = new List<KeyValuePair<int, string>>();
            ReferenceStates = new List<Tuple<int, string>>();
            // Each emission on these streams runs its handler. Each state-list or current-state
            // change rebuilds ReferenceStates.
            terrainStates.StateItems.Subscribe(HandleSortedStatesChanged);
            terrainStates.CurrentStateId.Subscribe(HandleActiveTerrainStateChanged);
            selectedCutFillMapItemsInfo.StatusChanges().Subscribe(HandleSelectedCutFillMapItemsInfoChanged);
        }

        private string _selectedColor;
        private double _minDifferenceForDisplay;
        private double _stretchToForDisplay;
        private int _selectedReferenceState;

        /// <summary>"Gradient" or "Discrete"; a choice made here goes to the selected items.</summary>
        [SafeForDependencyAnalysis]
        public string SelectedColor
        {
            get => _selectedColor;
            set { _selectedColor = value; SetColorForSelectedCutFillMapItems(value); }
        }

        public double MinDifferenceForDisplay
        {
            get => _minDifferenceForDisplay;
            set { _minDifferenceForDisplay = value; SetMinForSelectedCutFillMapItems(value); }
        }

        public double StretchToForDisplay
        {
            get => _stretchToForDisplay;
            set { _stretchToForDisplay = value; SetMaxForSelectedCutFillMapItems(value); }
        }

        public int SelectedReferenceState
        {
            get => _selectedReferenceState;
            set { _selectedReferenceState = value; SetReferenceStateForSelectedCutFillMapItems(value); }
        }

        public double MaxValueForMinDifferenceForDisplay => _maxValueForMinDifferenceForDisplay;

        public bool HasTinReference { get; private set; }

        public bool AreOnlyVolumeItemsSelected { get; private set; }

        /// <summary>
        /// A new RelayCommand is built on each read. Running it asks the service to retry the
        /// refresh.
        /// </summary>
        public ICommand RefreshCutFillMapItemsCommand => new RelayCommand(RefreshCutFillMapItems);

        [SafeForDependencyAnalysis]
        public bool ShowTooltipOnReference {
            get {
                if (IsReferenceStatesEnabled) {
                    // A reference name of 14 or more characters turns the tooltip on.
                    return SelectedReferenceName.Length >= 14;
                } else {
                    return false;
                }
            }
        }

        [SafeForDependencyAnalysis]
        public string SelectedReferenceName {
            get {
                return GetSelectedReferenceName(ReferenceStates, SelectedReferenceState);
            }
        }

        [SafeForDependencyAnalysis]
        public bool IsStretchToEnabled {
            get {
                if (AreOnlyVolumeItemsSelected) {
                    // A stretch limit is only editable for a volume-only selection shown with the
                    // gradient scheme.
                    return SelectedColor == "Gradient";
                } else {
                    return false;
                }
            }
        }

        [SafeForDependencyAnalysis]
        public bool IsReferenceStatesEnabled {
            get {
                // More than one state is required because the current one is removed from the
                // choices. A TIN reference also turns the list off. For example, with states 1 and
                // 2 and no TIN reference, one state remains as a choice.
                if (_sortedStates.Count > 1 && !HasTinReference) {
                    return AreOnlyVolumeItemsSelected;
                } else {
                    return false;
                }
            }
        }

        [SafeForDependencyAnalysis]
        public string DistanceDisplayFormat { get; private set; }


        protected override void OnDisplayMeasurementSystemChanged(
            UnitSet? oldMeasurementSystem,
            UnitSet? newMeasurementSystem)
        {
            // All three values are captured before any is assigned. Without that, setting one
            // property could send the other, still unconverted, value to the service.
            var minDifferenceForDisplay = MinDifferenceForDisplay;
            var stretchToForDisplay = StretchToForDisplay;
            var maxValueForMinDifferenceForDisplay = _maxValueForMinDifferenceForDisplay;

            // Values are converted only when both the old and the new unit system are known.
            // Otherwise the numbers are kept as they are.
            if (oldMeasurementSystem != null && newMeasurementSystem != null) {
                minDifferenceForDisplay = MeasurementSystemHelper.Convert(MinDifferenceForDisplay,
                                                                          oldMeasurementSystem.Value.LengthUnit,
                                                                          newMeasurementSystem.Value.LengthUnit);

                stretchToForDisplay = MeasurementSystemHelper.Convert(StretchToForDisplay,
                                                                   oldMeasurementSystem.Value.LengthUnit,
                                                                   newMeasurementSystem.Value.LengthUnit);

                maxValueForMinDifferenceForDisplay = MeasurementSystemHelper.Convert(_maxValueForMinDifferenceForDisplay,
                                                                          oldMeasurementSystem.Value.LengthUnit,
                                                                          newMeasurementSystem.Value.LengthUnit);
            }

            var lengthUnitAbbreviation = (newMeasurementSystem == null) ? string.Empty : MeasurementSystemHelper.Abbreviation(newMeasurementSystem.Value.LengthUnit);

            DistanceDisplayFormat = string.Format(DistanceDisplayFormatTemplate, lengthUnitAbbreviation);


            // Converted values are written without being forwarded to the service, because the
            // amount itself has not changed.
            using (NoPropertyChangedPropagationScope.Activate(_mustPropagateInfoToService, this)) {
                MinDifferenceForDisplay = minDifferenceForDisplay;
                StretchToForDisplay = stretchToForDisplay;
                _maxValueForMinDifferenceForDisplay = maxValueForMinDifferenceForDisplay;
            }
        }

        /// <summary>
        /// Only the exact strings "Gradient" and "Discrete" are accepted. Any other string throws,
        /// and that includes a SelectedColor value set while forwarding is on.
        /// </summary>
        private static CutFillColors StringToCutFillColorsEnum(string colors) {
            if (colors == "Gradient") {
                return CutFillColors.Gradient;
            } else if (colors == "Discrete") {
                return CutFillColors.Discrete;
            } else {
                throw new Exception("Invalid selected color");
            }
        }

        /// <summary>
        /// This is the inverse of StringToCutFillColorsEnum. A legend with any other CutFillColors
        /// value throws here.
        /// </summary>
        private static string CutFillColorEnumToString(CutFillColors colors) {
            if (colors == CutFillColors.Discrete) {
                return "Discrete";
            } else if (colors == CutFillColors.Gradient) {
                return "Gradient";
            } else {
                throw new Exception("Invalid selected color");
            }
        }

        private static string GetSelectedReferenceName(IEnumerable<Tuple<int, string>> states, int selectedState) {
            // For example, with states (1,"A") and (3,"B"), selecting 3 gives "B" and selecting 7
            // gives an empty string.
            return states.Where(tuple => tuple.Item1 == selectedState).Select(tuple => tuple.Item2).FirstOrDefault() ?? string.Empty;
        }

        private void HandleActiveTerrainStateChanged(int terrainStateId) {
            _activeStateId = terrainStateId;
            RefreshReferenceStates();
        }


        private void HandleSortedStatesChanged(IReadOnlyList<KeyValuePair<int, string>> sortedStates) {
            // Copies the list, then recomputes the choices against the current _activeStateId.
            _sortedStates = sortedStates.ToList();
            RefreshReferenceStates();
        }

        /// <summary>
        /// This is async void, so the property setter returns without waiting for the service call
        /// to finish.
        /// </summary>
        private async void SetColorForSelectedCutFillMapItems(string colorString) {
            if (_mustPropagateInfoToService) {
                var color = StringToCutFillColorsEnum(colorString);
                await _cutFillMapFeatureService.SetColorForSelectedCutFillMapItemsAsync(color);
            }
        }

        private async void SetMinForSelectedCutFillMapItems(double min) {
            if (_mustPropagateInfoToService) {
                // Min and stretch limit travel together, so the stretch limit is read from the
                // property at the moment of the call.
                await _cutFillMapFeatureService.SetMinAndStretchToForSelectedCutFillMapItemsAsync(min, StretchToForDisplay);
            }
        }

        private async void SetMaxForSelectedCutFillMapItems(double max) {
            if (_mustPropagateInfoToService) {
                // Mirrors SetMinForSelectedCutFillMapItems. The current minimum is sent along with
                // the new stretch limit.
                await _cutFillMapFeatureService.SetMinAndStretchToForSelectedCutFillMapItemsAsync(MinDifferenceForDisplay, max);
            }
        }

        private async void SetReferenceStateForSelectedCutFillMapItems(int referenceStateId) {
            if (_mustPropagateInfoToService) {
                await _cutFillMapFeatureService.SetReferenceStateForSelectedCutFillMapItemsAsync(referenceStateId);
            }
        }

        private void RefreshReferenceStates() {
            // For example, sorted states (1,"Base"), (2,"Now"), (3,"Plan") with active state 2
            // give the choices (1,"Base") and (3,"Plan").
            var refStates = _sortedStates.Where(pair => pair.Key != _activeStateId)
                                         .Select(pair => new Tuple<int, string>(pair.Key, pair.Value))
                                         .ToList();

            ReferenceStates = refStates;

            // A selection that is no longer offered moves to the first choice, or to -1 when there
            // are none. In the example above, a previous selection of 2 becomes 1. A selection
            // still in the list is kept.
            if (ReferenceStates.All(item => item.Item1 != SelectedReferenceState)) {
                // This reset is not sent to the selected items.
                using (NoPropertyChangedPropagationScope.Activate(_mustPropagateInfoToService, this)) {
                    if (ReferenceStates.Any()) {
                        SelectedReferenceState = ReferenceStates.First().Item1;
                    } else {
                        SelectedReferenceState = -1;
                    }
                }
            }
        }

        private void HandleSelectedCutFillMapItemsInfoChanged(CutFillLegend info) {
            using (NoPropertyChangedPropagationScope.Activate(_mustPropagateInfoToService, this)) {
                // A null legend only clears AreOnlyVolumeItemsSelected. The other fields keep
                // their last values.
                if (info != null) {
                    // The legend carries the stretch interval as Opacity, the reference state as
                    // ExcludedValue (-1 for none) and the TIN reference as ExcludeNull.
                    StretchToForDisplay = info.Opacity;
                    // Assigned straight to the field, so it is not sent to the service.
                    _maxValueForMinDifferenceForDisplay = info.MaxValueForMinDifferenceForDisplay;
                    MinDifferenceForDisplay = info.MinDifferenceForDisplay;
                    // ExcludedValue is truncated to an int state id.
                    SelectedReferenceState = (int)info.ExcludedValue;
                    SelectedColor = CutFillColorEnumToString(info.CutFillColors);
                    HasTinReference = info.ExcludeNull;
                    // A non-null legend is treated as a volume-only selection. This turns on
                    // IsStretchToEnabled and IsReferenceStatesEnabled when their other conditions
                    // hold.
                    AreOnlyVolumeItemsSelected = true;
                } else {
                    AreOnlyVolumeItemsSelected = false;
                }
            }
        }

        private async void RefreshCutFillMapItems() {
            // The command handler is async void, so the command returns before the refresh
            // finishes.
            await _cutFillMapFeatureService.RetryCutFillMapItemsRefreshAsync();
        }
    }
}
