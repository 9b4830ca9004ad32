/*
 * Keeps a stockpile panel in step with the terrain states, the material list and whatever
 * stockpiles are currently selected, and sends the user's material or reference-state choice to
 * the stockpile service. Incoming values arrive through subscriptions set up in the constructor,
 * and the display properties are recomputed from them. The selection handlers and
 * RefreshReferenceStates change the public properties inside a NoPropertyChangedPropagationScope
 * built on _mustPropagateChangesToService. The two property setters call the service only when
 * that flag is set. Property change notifications come from the NotifyPropertyChanged aspect on
 * the class, not from code here.
 */
using GalaSoft.MvvmLight.Command;
using PostSharp.Patterns.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using DorveTo.Core.WPF.ViewModel.Contract;
using DorveTo.Core.WPF.ViewModel.Infrastructure;

#pragma warning disable 169

namespace DorveTo.Core.WPF.ViewModel.ViewModel
{
    [NotifyPropertyChanged(InheritanceMode = InheritanceMode.Explicit)]
    partial class StockpileViewModel : ViewModelBase
    {
        private readonly StockpileFeatureService _stockpileFeatureService;
        /// <summary>
        /// Both setters read this flag before calling the service, and every internal update passes
        /// it to NoPropertyChangedPropagationScope.
        /// </summary>
        private readonly PropagationFlag _mustPropagateChangesToService = true;
        /// <summary>
        /// A list copied from the latest terrain-state emission; RefreshReferenceStates builds the
        /// reference choices from it.
        /// </summary>
        private IReadOnlyList<KeyValuePair<int, string>> _sortedStates;
        private int _activeStateId;
        private int? _selectionMaterialId;
        /// <summary>
        /// -1 stands for no reference state, both for a mixed selection and when no other state
        /// exists.
        /// </summary>
        private int _selectedReferenceState;

        /// <summary>
        /// Follows the materials, the terrain states and what the selected stockpiles hold; a
        /// material or reference state chosen here goes to the selected stockpiles.
        /// </summary>
        public StockpileViewModel(IViewModelObservables viewModelObservables, StockpileFeatureService stockpileFeatureService,
            IFlagObservables selectedStockpilesInfo, ITerrainStateQueries terrainStates, IStyleStreams materials,
            ProjectViewComponentsViewModel projectViewComponentsViewModel)
            : base(viewModelObservables, true)
        {
            _stockpileFeatureService = stockpileFeatureService;
            _projectViewComponentsViewModel = projectViewComponentsViewModel;
            // Starting with empty lists means the derived names and IsReferenceStatesEnabled give
            // results before the first emission arrives.
            _sortedStates = new List<KeyValuePair<int, string>>();
            _sortedMaterials = new List<KeyValuePair<int, string>>();
            ReferenceStates = new List<Tuple<int, string>>();
            // Both terrain subscriptions rebuild ReferenceStates, so it always reflects the latest
            // state list and active state, whichever arrives first.
            terrainStates.StateItems.Subscribe(HandleSortedStatesChanged);
            terrainStates.CurrentStateId.Subscribe(HandleActiveTerrainStateChanged);
            materials.LabelsStream().Subscribe(sortedMaterials => SortedMaterials = sortedMaterials);
            materials.CountStream().Subscribe(activeMaterialId => ActiveMaterialId = activeMaterialId);
            selectedStockpilesInfo.ObserveFlag().Subscribe(onlyStockpiles => AreOnlyStockpileItemsSelected = onlyStockpiles);
            selectedStockpilesInfo.ObserveNullableIndex().Subscribe(HandleSelectionMaterialChanged);
            // Item1 is a nullable flag, and only an explicit true counts, so null gives false.
            selectedStockpilesInfo.ObserveNullableFlag().Subscribe(info => HasTinReference = info.Item1 == true);
            selectedStockpilesInfo.ObserveSecondaryIndex().Subscribe(HandleSelectionReferenceStateChanged);
        }

        /// <summary>The material of the selected stockpiles; null when they differ.</summary>
        public int? SelectionMaterialId
        {
            get => _selectionMaterialId;
            // Setting null shows no material and never reaches the service, because
            // SetSelectedMaterial requires a value.
            set { _selectionMaterialId = value; SetSelectedMaterial(); }
        }

        public int ActiveMaterialId { get; private set; }

        public int SelectedReferenceState
        {
            get => _selectedReferenceState;
            // The value reaches the service even when it is -1, unless propagation is suppressed.
            set { _selectedReferenceState = value; SetReferenceStateForSelectedStockpileItems(value); }
        }

        public bool HasTinReference { get; private set; }

        public bool AreOnlyStockpileItemsSelected { get; private set; }

        #region Project Components View Model

        private ProjectViewComponentsViewModel _projectViewComponentsViewModel;

        public ProjectViewComponentsViewModel ProjectViewComponentsViewModel => _projectViewComponentsViewModel;

        #endregion Project Components View Model

        #region Material

        private IReadOnlyList<KeyValuePair<int, string>> _sortedMaterials;

        [SafeForDependencyAnalysis]
        public IReadOnlyList<KeyValuePair<int, string>> SortedMaterials
        {
            get => _sortedMaterials;
            set => _sortedMaterials = value;
        }

        #endregion Material

        #region Reference State

        private IEnumerable<Tuple<int, string>> _referenceStates;

        [SafeForDependencyAnalysis]
        public IEnumerable<Tuple<int, string>> ReferenceStates
        {
            get => _referenceStates;
            private set => _referenceStates = value;
        }

        [SafeForDependencyAnalysis]
        public bool IsReferenceStatesEnabled => _sortedStates.Count > 1 && !HasTinReference && AreOnlyStockpileItemsSelected;

        #endregion Reference State

        #region Tooltip

        [SafeForDependencyAnalysis]
        public bool ShowTooltipOnReference => IsReferenceStatesEnabled && SelectedReferenceName.Length >= 14;

        #endregion Tooltip

        #region Selected Reference Name

        [SafeForDependencyAnalysis]
        public string SelectedReferenceName => GetSelectedReferenceName(ReferenceStates, SelectedReferenceState);

        private static string GetSelectedReferenceName(IEnumerable<Tuple<int, string>> states, int selectedState)
        {
            // If no tuple matches, FirstOrDefault gives null, which becomes an empty string.
            return states
                .Where(tuple => tuple.Item1 == selectedState)
                .Select(tuple => tuple.Item2)
                .FirstOrDefault()
                ?? string.Empty;
        }

        #endregion Selected Reference Name

        #region Selected Material Name

        [SafeForDependencyAnalysis]
        public string SelectedMaterialName => GetSelectedMaterialName(SortedMaterials, SelectionMaterialId);

        private static string GetSelectedMaterialName(IEnumerable<KeyValuePair<int, string>> materials, int? selectedMaterial)
        {
            // A null selection never equals an int key, so a mixed selection yields an empty
            // string.
            return materials
                .Where(tuple => tuple.Key == selectedMaterial)
                .Select(tuple => tuple.Value)
                .FirstOrDefault()
                ?? string.Empty;
        }

        #endregion Selected Material Name

        private void HandleActiveTerrainStateChanged(int terrainStateId)
        {
            _activeStateId = terrainStateId;
            RefreshReferenceStates();
        }

        private void HandleSortedStatesChanged(IReadOnlyList<KeyValuePair<int, string>> sortedStates)
        {
            _sortedStates = sortedStates.ToList();
            RefreshReferenceStates();
        }

        #region Event Handler

        /// <summary>
        /// The selection's values are shown without being sent back to the stockpiles. A mixed
        /// selection (Item2) shows no material.
        /// </summary>
        private void HandleSelectionMaterialChanged(Tuple<int?, bool> info)
        {
            using (NoPropertyChangedPropagationScope.Activate(_mustPropagateChangesToService, this))
            {
                SelectionMaterialId = info.Item2 ? null : info.Item1;
            }
        }

        private void HandleSelectionReferenceStateChanged(Tuple<int?, bool> info)
        {
            using (NoPropertyChangedPropagationScope.Activate(_mustPropagateChangesToService, this))
            {
                // Examples: (5, false) gives 5, (null, false) gives -1, (5, true) gives -1.
                SelectedReferenceState = info.Item2 ? -1 : info.Item1 ?? -1;
            }
        }

        private async void SetSelectedMaterial()
        {
            // The assignment made in HandleSelectionMaterialChanged arrives here too and is
            // filtered out by this flag check.
            if (_mustPropagateChangesToService && SelectionMaterialId.HasValue == true)
            {
                // The active material follows the user's choice at once, before the service call
                // finishes.
                ActiveMaterialId = SelectionMaterialId.Value;
                // This is an async void method, so the property setter returns before the service
                // call completes.
                await _stockpileFeatureService.SetStockpileMaterial(SelectionMaterialId.Value);
            }
        }

        private async void SetReferenceStateForSelectedStockpileItems(int referenceStateId)
        {
            if (_mustPropagateChangesToService)
            {
                await _stockpileFeatureService.SetReferenceTerrainStateIdOnSelectedStockpileItems(referenceStateId);
            }
        }

        private void RefreshReferenceStates()
        {
            // Example: states {1, 2, 3} with active state 2 give choices [1, 3].
            var items = _sortedStates
                .Where(pair => pair.Key != _activeStateId)
                .Select(pair => new Tuple<int, string>(pair.Key, pair.Value))
                .ToList();
            ReferenceStates = items;
            // If the current choice has left the list, e.g. it became the active state, a
            // replacement is picked. The suppression scope keeps that automatic pick from being
            // written to the stockpiles.
            if (ReferenceStates.All(item => item.Item1 != SelectedReferenceState))
            {
                using (NoPropertyChangedPropagationScope.Activate(_mustPropagateChangesToService, this))
                {
                    if (ReferenceStates.Any())
                        SelectedReferenceState = ReferenceStates.First().Item1;
                    else
                        SelectedReferenceState = -1;
                }
            }
        }

        #endregion Event Handler
    }
}
