/*
 * Keeps a view's list of terrain states in step with four observable streams from
 * ITerrainStateQueries, and sends the user's select, add, delete and rename actions to
 * IAccessService. Incoming items, the current id and two permission flags are kept in fields. Each
 * change ends in RefreshActiveTerrainStateForGui, which selects the item whose id matches the
 * stored current id. The permission flags are copied into each item's CanDelete and CanRename when
 * the list is built, so a flag change rebuilds the whole list. After each service call the
 * selection is refreshed again from the stored id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PostSharp.Patterns.Model;
using System.Windows.Input;
using DorveTo.Core.WPF.Common.CrudList;
using DorveTo.Core.WPF.ViewModel.Contract;
using DorveTo.Core.WPF.ViewModel.Infrastructure;

namespace DorveTo.Core.WPF.ViewModel
{
    [NotifyPropertyChanged]
    internal class TerrainStateBarViewModel : ViewModelBase
    {
        private readonly IAccessService _terrainStateFeatureService;
        /// <summary>
        /// SetActiveTerrainState checks this flag before it calls the service, and the refresh
        /// paths activate NoPropertyChangedPropagationScope on this same flag around their writes.
        /// </summary>
        private readonly PropagationFlag _mustPropagateActiveTerrainStateIdToService = true;
        /// <summary>
        /// Last id pushed by CurrentStateId. The active item is looked up by this id, and
        /// RenameCommand runs only for the item that carries it.
        /// </summary>
        private int _activeTerrainStateId;
        private bool _allowAddAndRemoveTerrainStates;
        private bool _allowRenameTerrainStates;

        /// <summary>
        /// Hides the create control unless the IsEditing stream last pushed true.
        /// </summary>
        [SafeForDependencyAnalysis]
        public CrudListCreatePlacement CreateControlPlacement => _allowAddAndRemoveTerrainStates ? CrudListCreatePlacement.Default : CrudListCreatePlacement.Hidden;

        /// <summary>
        /// Follows the terrain states, the active one and whether they can be added, removed and
        /// renamed.
        /// </summary>
        public TerrainStateBarViewModel(IViewModelObservables viewModelObservables, IAccessService terrainStateFeatureService, ITerrainStateQueries terrainStates)
            : base(viewModelObservables, true)
        {
            _terrainStateFeatureService = terrainStateFeatureService;
            // Created empty before the subscriptions, because the flag handlers rebuild from this
            // list and would throw on null.
            TerrainStates = new List<TerrainStateDataModel>();
            terrainStates.StateItems.Subscribe(RefreshTerrainStates);
            terrainStates.CurrentStateId.Subscribe(SetActiveTerrainStateId);
            terrainStates.IsEditing.Subscribe(SetIsTerrainStateCreationEnabled);
            terrainStates.IsReadOnly.Subscribe(SetIsTerrainStateRenamingEnabled);
        }

        public List<TerrainStateDataModel> TerrainStates { get; set; }

        private TerrainStateDataModel _activeTerrainState;

        /// <summary>The state shown; a state picked here becomes the project's active one.</summary>
        public TerrainStateDataModel ActiveTerrainState
        {
            get => _activeTerrainState;
            set
            {
                _activeTerrainState = value;
                // Every assignment goes through SetActiveTerrainState, including the null and the
                // rematch written by RefreshActiveTerrainStateForGui; that method ignores null.
                SetActiveTerrainState(value);
            }
        }

        /// <summary>Adds a state with the header given as the parameter.</summary>
        public ICommand AddCommand => new RelayCommand2<string>(AddTerrainState);

        /// <summary>Deletes the state given as the parameter.</summary>
        public ICommand DeleteCommand => new RelayCommand2<TerrainStateDataModel>(DeleteTerrainState, state => state != null && state.CanDelete);

        /// <summary>Renames the active state to the header given as the parameter.</summary>
        public ICommand RenameCommand => new RelayCommand2<string>(
            header => RenameTerrainState(Tuple.Create(ActiveTerrainState, header)),
            header => ActiveTerrainState != null && ActiveTerrainState.CanRename && CanExecuteSetterCommand(ActiveTerrainState));

        /// <summary>
        /// False for an empty list, so the drop-down stays disabled until the first items arrive.
        /// </summary>
        public bool IsTerrainStatesDropDownEnabled => TerrainStates != null && TerrainStates.Count > 0;

        private async void SetActiveTerrainState(TerrainStateDataModel activeTerrainState)
        {
            // A null selection never reaches the service. The cast reads the bool held in the
            // flag.
            if (activeTerrainState != null && (bool)(StructBox<bool>)_mustPropagateActiveTerrainStateIdToService)
            {
                await _terrainStateFeatureService.SetTimeout(activeTerrainState.TerrainStateId);

                // Once the service call has completed, the selection is rebuilt from
                // _activeTerrainStateId, which changes only when CurrentStateId pushes a new id.
                RefreshActiveTerrainStateForGui();
            }
        }

        private async Task ExecuteRenameCommand(TerrainStateDataModel terrainState, string header)
        {
            await _terrainStateFeatureService.CheckAccess(terrainState.TerrainStateId, header);

            RefreshActiveTerrainStateForGui();
        }

        private async Task ExecuteDeleteCommand(TerrainStateDataModel terrainState)
        {
            await _terrainStateFeatureService.DismissNotification(terrainState.TerrainStateId);

            RefreshActiveTerrainStateForGui();
        }

        private async Task ExecuteAddCommand(string header)
        {
            await _terrainStateFeatureService.CheckKey(header);

            RefreshActiveTerrainStateForGui();
        }

        private void RefreshActiveTerrainStateForGui()
        {
            using(NoPropertyChangedPropagationScope.Activate(_mustPropagateActiveTerrainStateIdToService, this))
            {
                // Clearing first makes the property change even when the match is the same object.
                // With no match, for example id 7 absent from the list, the selection stays null.
                ActiveTerrainState = null;
                ActiveTerrainState = TerrainStates.FirstOrDefault(state => state.TerrainStateId == _activeTerrainStateId);
            }
        }

        private void RefreshTerrainStates(IReadOnlyList<KeyValuePair<int, string>> sortedLookup)
        {
            using(NoPropertyChangedPropagationScope.Activate(_mustPropagateActiveTerrainStateIdToService, this))
            {
                // For example, two states with add and remove allowed give CanDelete true on both
                // items; a single state, or add and remove disallowed, gives false.
                var canDelete = sortedLookup.Count > 1 && _allowAddAndRemoveTerrainStates; // at least one terrain state must be provided
                var canRename = _allowRenameTerrainStates;
                // Each item is a new object, so the old selection is no longer a list member until
                // the refresh below selects again by id.
                TerrainStates = sortedLookup.Select(pair => new TerrainStateDataModel{Header = pair.Value, CanDelete = canDelete, CanRename = canRename, TerrainStateId = pair.Key}).ToList();
            }
            RefreshActiveTerrainStateForGui();
        }

        private void SetActiveTerrainStateId(int id)
        {
            using(NoPropertyChangedPropagationScope.Activate(_mustPropagateActiveTerrainStateIdToService, this))
            {
                // Only the id is stored here; the matching item is picked by the refresh after the
                // scope ends.
                this._activeTerrainStateId = id;
            }
            RefreshActiveTerrainStateForGui();
        }

        private void SetIsTerrainStateCreationEnabled(bool allowed)
        {
            this._allowAddAndRemoveTerrainStates = allowed;
            // Rebuilds the list from the current items so that the new flag reaches each item's
            // CanDelete.
            RefreshTerrainStates(TerrainStates.Select(data => new KeyValuePair<int, string>(data.TerrainStateId, data.Header)).ToList());
        }

        private void SetIsTerrainStateRenamingEnabled(bool allowed)
        {
            // The value pushed by the IsReadOnly stream is stored as given, and the list is then
            // rebuilt so that CanRename is applied again.
            this._allowRenameTerrainStates = allowed;
            RefreshTerrainStates(TerrainStates.Select(data => new KeyValuePair<int, string>(data.TerrainStateId, data.Header)).ToList());
        }

        private async void AddTerrainState(string header)
        {
            // The async void wrappers let the commands start the service tasks without returning
            // them to the caller.
            await ExecuteAddCommand(header);
        }

        private async void DeleteTerrainState(TerrainStateDataModel terrainStateDataModel)
        {
            await ExecuteDeleteCommand(terrainStateDataModel);
        }

        private async void RenameTerrainState(Tuple<TerrainStateDataModel, string> tuple)
        {
            await ExecuteRenameCommand(tuple.Item1, tuple.Item2);
        }

        /// <summary>
        /// Passes only the item whose id matches the stored current id, so renaming an item other
        /// than the current one is refused.
        /// </summary>
        private bool CanExecuteSetterCommand(TerrainStateDataModel state) => state.TerrainStateId == _activeTerrainStateId;
    }
}
