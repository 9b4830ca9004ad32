/*
 * Keeps a WPF tree of layers and their items in step with batches of operation objects pushed by
 * the project content change stream, and forwards user actions to injected services. Each batch
 * adds, removes, updates or moves layer and item view models, using three id-keyed dictionaries to
 * find them without scanning. After each batch it recomputes the visibility, selection and pin
 * flags that drive which buttons show. Every status change clears the whole tree. Commands and the
 * IProjectContentViewModelService members only pass ids or flags on to the services and never edit
 * the tree themselves.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Reactive.Linq;
using Unity;
using PostSharp.Extensibility;
using PostSharp.Patterns.Model;
using DorveTo.Core.Common.Domain.Project;
using DorveTo.Core.Common.Domain.ProjectContent;
using DorveTo.Core.Common.Toolkit.Observable;
using DorveTo.Core.Resources.L10N.Common;
using DorveTo.Core.WPF.ViewModel.Contract;
using DorveTo.Core.WPF.ViewModel.Infrastructure;
using DorveTo.Core.WPF.ViewModel.ProjectContent;

namespace DorveTo.Vs.WPF.ViewModel.ProjectContent
{
    /// <summary>
    /// SafeForDependencyAnalysis on properties that reference another property that we don't want to have a dependency on.
    /// e.g. We set _selectionIsEmpty in event handlers before raising NotifyPropertyChanged.
    /// So when NotifyPropertyChanged comes around for other properties, and we do a dependency analysis,
    ///  we might evaluate a calculated property and look up _selectionIsEmpty even though we just set it in an event handler
    ///  because of the race condition stuff with signals.  We don't want to resync anything at this point, we already did it in the event handler.
    /// </summary>
    [NotifyPropertyChanged]
    internal partial class ProjectContentViewModel:
        ViewModelBase, IProjectContentViewModelService
    {
        #region constructor

        /// <summary>
        /// Injected services that the interface members and commands forward to; the view model
        /// changes its own lists only in response to the operation stream.
        /// </summary>
        private readonly IBatchOperations _projectContentFeatureService;
        private readonly IAsyncControl _cutCopyPasteFeatureService;
        private readonly IOptionCatalog _layerFeatureService;
        private readonly IPlaybackController _navigationFeatureService;
        /// <summary>
        /// One visitor instance is shared by all view models of this class;
        /// GetIconSourceUriForProjectItemType reuses it for every item.
        /// </summary>
        private static readonly IconSourceUriForProjectItemTypeVisitor IconSourceUriForProjectItemTypeVisitor;

        static ProjectContentViewModel()
        {
            IconSourceUriForProjectItemTypeVisitor = new IconSourceUriForProjectItemTypeVisitor();
        }

        #endregion

        /// <summary>
        /// Follows the operations of the project content service and resets the list when the service
        /// reports a new state; the layer that the service reports after a commit is put into rename.
        /// </summary>
        public ProjectContentViewModel(IViewModelObservables viewModelObservables, IBatchOperations projectContentFeatureService,
            IProjectContentChanges projectContentChanges, IAsyncControl cutCopyPasteFeatureService, IOptionCatalog layerFeatureService,
            IPlaybackController navigationFeatureService)
            : base(viewModelObservables, true)
        {
            // The three dictionaries and Layers start empty and are filled only by
            // HandleProjectContentChanged.
            _projectContentFeatureService = projectContentFeatureService;
            _cutCopyPasteFeatureService = cutCopyPasteFeatureService;
            _layerFeatureService = layerFeatureService;
            _navigationFeatureService = navigationFeatureService;
            _itemLayerLookup = new Dictionary<int, int>();
            _layerViewModelLookup = new Dictionary<int, ProjectLayerViewModel>();
            _itemViewModelLookup = new Dictionary<int, ProjectItemViewModel>();
            _layers = new ObservableCollection<ProjectLayerViewModel>();
            // The operation count stream is stored unchanged and handed out through
            // LayerRenameRequestObservable, so subscribers get the counts as they are.
            _layerRenameRequestObservable = projectContentChanges.OperationCountChanges();

            // Operation batches drive every change to Layers. Status changes clear the tree, so
            // the next batches rebuild it from nothing.
            projectContentChanges.OperationsChanges().Subscribe(HandleProjectContentChanged);
            projectContentChanges.StatusChanges().Subscribe(HandleAppBusyChanged);
        }

        /// <summary>Empties the list; the service's next operations fill it again.</summary>
        private void ResetProjectContent()
        {
            // All four collections are cleared together so that no dictionary keeps an id whose
            // view model has gone; a leftover item id would make the next create of that id throw
            // on Add.
            _layers.Clear();
            _itemLayerLookup.Clear();
            _layerViewModelLookup.Clear();
            _itemViewModelLookup.Clear();
        }

        // The list's buttons run the handlers of the other piece.
        public ICommand HideAllItemsCommand => new RelayCommand(ExecuteHideAllItemsCommand);

        /// <summary>
        /// Each read of these command properties builds a new RelayCommand around the matching
        /// Execute method below.
        /// </summary>
        public ICommand ShowAllItemsCommand => new RelayCommand(ExecuteShowAllItemsCommand);

        public ICommand TurnAllOnCommand => new RelayCommand(ExecuteTurnAllOnCommand);

        public ICommand TurnAllOffCommand => new RelayCommand(ExecuteTurnAllOffCommand);

        public ICommand TurnSelectionOnCommand => new RelayCommand(ExecuteTurnSelectionOnCommand);

        public ICommand TurnSelectionOffCommand => new RelayCommand(ExecuteTurnSelectionOffCommand);

        public ICommand PinSelectionCommand => new RelayCommand(ExecutePinSelectionCommand);

        public ICommand UnpinSelectionCommand => new RelayCommand(ExecuteUnpinSelectionCommand);

        /// <summary>
        /// The handlers for these two commands are async void methods that await the layer or
        /// project content service.
        /// </summary>
        public ICommand SaveLayerChangesCommand => new RelayCommand(ExecuteSaveLayerChangesCommandAsync);

        public ICommand CommitProjectContentCommand => new RelayCommand(ExecuteCommitProjectContentCommandAsync);

        #region fields

        private IObservable<int> _layerRenameRequestObservable;
        /// <summary>
        /// Maps each item id to the id of the layer that holds it; the update handler reads it to
        /// spot moves, and layer removal reads it to find layers that still hold items.
        /// </summary>
        private readonly Dictionary<int, int> _itemLayerLookup;
        /// <summary>
        /// Quick lookup for layer VM's by id
        /// </summary>
        private readonly Dictionary<int, ProjectLayerViewModel> _layerViewModelLookup;
        /// <summary>
        /// Maps item id to its view model; when an item moves, the entry is replaced with the view
        /// model built in the target layer.
        /// </summary>
        private readonly Dictionary<int, ProjectItemViewModel> _itemViewModelLookup;
        /// <summary>
        /// Last value from a show-empty-layers operation, passed to every layer created afterwards
        /// so new layers match the existing ones.
        /// </summary>
        private bool _showEmptyLayers;
        /// <summary>
        /// These four flags are written only at the end of HandleProjectContentChanged, after the
        /// whole batch has been applied.
        /// </summary>
        private bool _selectionIsEmpty;
        private bool _contentOnlyContainsInvisibleItems;
        private bool _selectionOnlyContainsInvisibleItems;
        private bool _selectionOnlyContainsUnpinnedItems;
        private ObservableCollection<ProjectLayerViewModel> _layers;
        private bool _pinningAllowed;
        private bool _multipleTerrainStatesAvailable;
        private bool _canPaste;
        private string _dragDropTooltipText;

        #endregion
        #region properties

        /// <summary>
        /// The list is enabled only during a normal project run while the app is not busy;
        /// IsContextMenuEnabled builds on this value.
        /// </summary>
        public override bool IsEnabled => IsInNormalProjectRun
            && !IsAppBusy;

        public ObservableCollection<ProjectLayerViewModel> Layers => _layers;

        /// <summary>
        /// SafeForDependencyAnalysis on properties that reference another property that we don't want to have a dependency on.
        /// e.g. We set _selectionIsEmpty in event handlers before raising NotifyPropertyChanged.
        /// So when NotifyPropertyChanged comes around for other properties, and we do a dependency analysis,
        ///  we might evaluate a calculated property and look up _selectionIsEmpty even though we just set it in an event handler
        ///  because of the race condition stuff with signals.  We don't want to resync anything at this point, we already did it in the event handler.
        /// </summary>
        [SafeForDependencyAnalysis]
        public bool IsTurnAllOnButtonVisible => _contentOnlyContainsInvisibleItems
            && _selectionIsEmpty;

        /// <summary>
        /// Shown when the selection is empty and at least one item anywhere is visible; the mirror
        /// of the turn-all-on button.
        /// </summary>
        [SafeForDependencyAnalysis]
        public bool IsTurnAllOffButtonVisible => !_contentOnlyContainsInvisibleItems
            && _selectionIsEmpty;

        /// <summary>
        /// With a non-empty selection in which every selected item is hidden, this shows and
        /// turn-selection-off hides.
        /// </summary>
        [SafeForDependencyAnalysis]
        public bool IsTurnSelectionOnButtonVisible => _selectionOnlyContainsInvisibleItems
            && !_selectionIsEmpty;

        /// <summary>
        /// Shown when the selection holds at least one visible item.
        /// </summary>
        [SafeForDependencyAnalysis]
        public bool IsTurnSelectionOffButtonVisible => !_selectionOnlyContainsInvisibleItems
            && !_selectionIsEmpty;

        /// <summary>
        /// Besides an all-unpinned selection, both PinningAllowed and
        /// MultipleTerrainStatesAvailable must be true. With one terrain state, neither pin nor
        /// unpin shows.
        /// </summary>
        [SafeForDependencyAnalysis]
        public bool IsPinSelectionButtonVisible => _selectionOnlyContainsUnpinnedItems
            && PinningAllowed
            && MultipleTerrainStatesAvailable
            && !_selectionIsEmpty;

        /// <summary>
        /// Shown when at least one selected item is pinned, under the same pinning and terrain
        /// conditions as the pin button.
        /// </summary>
        [SafeForDependencyAnalysis]
        public bool IsUnpinSelectionButtonVisible => !_selectionOnlyContainsUnpinnedItems
            && PinningAllowed
            && MultipleTerrainStatesAvailable
            && !_selectionIsEmpty;

        /// <summary>
        /// Plain backing field; change notification comes from the [NotifyPropertyChanged] aspect
        /// on the class.
        /// </summary>
        public string DragDropTooltipText
        {
            get => _dragDropTooltipText;
            set => _dragDropTooltipText = value;
        }

        #endregion

        #region IProjectContentViewModelService

        IObservable<int> IProjectContentViewModelService.LayerRenameRequestObservable
            => _layerRenameRequestObservable;

        /// <summary>
        /// A null or empty layer name clears the tooltip. Any other name is put into the MoveTo
        /// resource format, for example "Roads" gives that text with "Roads" in its placeholder.
        /// </summary>
        void IProjectContentViewModelService.SetLayerBeingDraggedOver(
            string layerName)
            => DragDropTooltipText = string.IsNullOrEmpty(layerName)
                ? string.Empty
                : string.Format(Core.Resources.L10N.Common.StringResources.MoveTo, layerName);

        /// <summary>
        /// Ids come out in layer order and then in each layer's item order, because the loop walks
        /// Layers as currently sorted.
        /// </summary>
        List<int> IProjectContentViewModelService.GetAllSelectedItemIds()
        {
            var result = new List<int>();

            foreach(var layer in Layers)
            {
                result.AddRange(layer.ProjectItems
                    .Where(item => item.IsSelected)
                    .Select(item => item.Id));
            }

            return result;
        }

        /// <summary>
        /// PinningAllowed, MultipleTerrainStatesAvailable and CanPaste have private setters, so
        /// only the Handle…Changed methods of this class change them.
        /// </summary>
        public bool PinningAllowed
        {
            get => _pinningAllowed;
            private set => _pinningAllowed = value;
        }

        public bool MultipleTerrainStatesAvailable
        {
            get => _multipleTerrainStatesAvailable;
            private set => _multipleTerrainStatesAvailable = value;
        }

        public bool CanPaste
        {
            get => _canPaste;
            private set => _canPaste = value;
        }

        /// <summary>The context menu opens while the list can be edited.</summary>
        public bool IsContextMenuEnabled => IsEnabled && !IsInViewOnlyProject;

        // The project content service holds the selection: replacing, adding and removing items.
        void IProjectContentViewModelService.SetSelectedItems(List<int> itemIds)
            => _projectContentFeatureService.DeleteItems(itemIds);

        /// <summary>Selected items leave the selection and the others join it.</summary>
        void IProjectContentViewModelService.ToggleSelectedItems(List<int> itemIds)
        {
            // Collects the ids that are selected now, before any call, so the split below uses the
            // state from before the toggle.
            var selected = Layers.SelectMany(layer => layer.ProjectItems).Where(item => item.IsSelected).Select(item => item.Id).ToList();
            // Example: with items 1 and 2 selected and itemIds [2, 3], CopyItems gets [2] and
            // MoveItems gets [3]; an id in both lists is sent twice to its call.
            _projectContentFeatureService.CopyItems(itemIds.Where(selected.Contains).ToList());
            _projectContentFeatureService.MoveItems(itemIds.Where(id => !selected.Contains(id)).ToList());
        }

        /// <summary>
        /// Visibility and pinning go to the project content service as is; the tree only changes
        /// when the resulting operations come back.
        /// </summary>
        void IProjectContentViewModelService.SetItemVisibility(List<int> itemIds, bool isVisible)
            => _projectContentFeatureService.SetItemsVisible(itemIds, isVisible);

        void IProjectContentViewModelService.PinItems(List<int> itemIds, bool isPinned)
            => _projectContentFeatureService.SetItemsLocked(itemIds, isPinned);

        /// <summary>
        /// Descriptor and number are passed to InsertItem with the item id; number may be null.
        /// </summary>
        void IProjectContentViewModelService.RenameItem(int itemId, string descriptor, int? number)
            => _projectContentFeatureService.InsertItem(itemId, descriptor, number);

        /// <summary>
        /// The item id is passed to the navigation service without being awaited, so the method
        /// returns before that call finishes.
        /// </summary>
        void IProjectContentViewModelService.FlyToItem(int itemId)
            => _navigationFeatureService.WaitForFramesAsync(itemId);

        void IProjectContentViewModelService.MoveItemsToLayer(int layerId, List<int> itemIds)
            => _projectContentFeatureService.AssignItems(layerId, itemIds);

        /// <summary>
        /// Only the layer id is sent. Which layer is active is updated later, by a layer update
        /// operation in HandleProjectContentChanged.
        /// </summary>
        void IProjectContentViewModelService.SetLayerActive(int layerId)
            => _projectContentFeatureService.RemoveItem(layerId);

        /// <summary>
        /// Renaming and deleting layers go to the layer service; DeleteItemAsync is not awaited.
        /// </summary>
        void IProjectContentViewModelService.RenameLayer(int layerId, string name)
            => _layerFeatureService.TryRenameItem(layerId, name);

        void IProjectContentViewModelService.DeleteLayer(int layerId)
            => _layerFeatureService.DeleteItemAsync(layerId);

        // Cut, copy and paste go through the cut/copy/paste service; deleting asks first.
        void IProjectContentViewModelService.PasteToLayer(int layerId)
            => _cutCopyPasteFeatureService.SeekAsync(layerId);

        /// <summary>
        /// Cut and copy take no arguments, so the cut/copy/paste service works from its own idea of
        /// the selection.
        /// </summary>
        void IProjectContentViewModelService.CutSelectedItems()
            => _cutCopyPasteFeatureService.StartAsync();

        void IProjectContentViewModelService.CopySelectedItems()
            => _cutCopyPasteFeatureService.StopAsync();

        /// <summary>
        /// Calls the project content service with no ids, so the items to delete are not chosen
        /// here.
        /// </summary>
        void IProjectContentViewModelService.DeleteSelectedItems()
            => _projectContentFeatureService.Initialize();

        /// <summary>
        /// Layer ids are unique here because _layerViewModelLookup.Add would already have thrown on
        /// a duplicate id, so Add below does not hit a duplicate key.
        /// </summary>
        Dictionary<int, string> IProjectContentViewModelService.GetAllLayers()
        {
            var result = new Dictionary<int, string>();

            foreach(var layer in Layers)
            {
                result.Add(
                    layer.Id,
                    layer.Name);
            }

            return result;
        }

        #endregion

        /// <summary>
        /// Applies the operations strictly in list order, so a batch may create a layer and then
        /// add items to it. Every id looked up must already exist in the dictionaries, or the
        /// indexer throws KeyNotFoundException and the rest of the batch is skipped.
        /// </summary>
        private void HandleProjectContentChanged(
            List<ProjectContentOperationDto> projectContentOperations)
        {
            // Layers whose items or active state changed in this batch; each gets
            // RefreshDerivedProperties once after the loop, however often it changed.
            var layersToResort = new HashSet<ProjectLayerViewModel>();

            foreach(var layerOp in projectContentOperations)
            {
                if(layerOp is ProjectContentLayerCreateOperationDto createLayerOp)
                {
                    var newLayerViewModel = new ProjectLayerViewModel(
                        createLayerOp.Layer.Id,
                        createLayerOp.Layer.Name,
                        createLayerOp.Layer.IsActive,
                        createLayerOp.Layer.AllowRenaming,
                        _showEmptyLayers);
                    // Add throws if a layer with this id already exists, before the new view model
                    // reaches Layers.
                    _layerViewModelLookup.Add(
                        createLayerOp.Layer.Id,
                        newLayerViewModel);
                    Layers.Add(newLayerViewModel);
                    // The new layer is appended and then moved from the last index into its sorted
                    // place, so Layers stays ordered by CompareLayerViewModelForSorting.
                    ResortLayer(Layers.Count - 1);
                }
                else if(layerOp is ProjectContentLayerRemoveOperationDto layerRemoveOperation)
                {
                    // The layer leaves Layers and the lookup first. The check for remaining items
                    // runs afterwards, so when the exception is thrown the layer is already gone
                    // from the view.
                    var layerToRemove = _layerViewModelLookup[layerRemoveOperation.LayerId];
                    Layers.Remove(layerToRemove);
                    _layerViewModelLookup.Remove(layerToRemove.Id);
                    // A layer counts as non-empty when any item id still maps to it in
                    // _itemLayerLookup.
                    if(_itemLayerLookup.Values.Any(id => id == layerRemoveOperation.LayerId))
                    {
                        throw new Exception("Failed trying to close not-empty layer '" + layerToRemove.Name + "'");
                    }
                }
                else if(layerOp is ProjectContentLayerUpdateOperationDto updateLayerOp)
                {
                    var layerToUpdate = _layerViewModelLookup[updateLayerOp.Layer.Id];
                    var needToReSortLayer = false;
                    // Only renaming rights and name feed the sort order, so only changes to those
                    // two trigger a resort.
                    if(layerToUpdate.AllowRenaming != updateLayerOp.Layer.AllowRenaming)
                    {
                        layerToUpdate.AllowRenaming = updateLayerOp.Layer.AllowRenaming;
                        needToReSortLayer = true;
                    }
                    if(layerToUpdate.Name != updateLayerOp.Layer.Name)
                    {
                        layerToUpdate.Name = updateLayerOp.Layer.Name;
                        needToReSortLayer = true;
                    }
                    if(needToReSortLayer)
                    {
                        var layerIndex = Layers.IndexOf(layerToUpdate);
                        ResortLayer(layerIndex);
                    }
                    // At most one layer stays active: on any change of this flag every layer is
                    // switched off first, and then this layer gets the incoming value, which may
                    // be false.
                    if(layerToUpdate.IsActive != updateLayerOp.Layer.IsActive)
                    {
                        // Turn off everything else:
                        foreach(var layer in Layers)
                        {
                            if(layer.IsActive)
                            {
                                layer.IsActive = false;
                            }
                        }

                        layerToUpdate.IsActive = updateLayerOp.Layer.IsActive;
                        layersToResort.Add(layerToUpdate);
                    }
                }
                else if(layerOp is ProjectContentItemCreateOperationDto createItemOp)
                {
                    // Each new item view model receives this instance so it can call back through
                    // IProjectContentViewModelService.
                    var newProjectItemViewModel = new ProjectItemViewModel(
                        createItemOp.Item.Id,
                        createItemOp.Item.Descriptor,
                        createItemOp.Item.Number,
                        createItemOp.Item.IsSelected,
                        createItemOp.Item.IsVisible,
                        GetIconSourceUriForProjectItemType(createItemOp.Item.ProjectItemType),
                        createItemOp.Item.IsPinned,
                        this);
                    var existingLayerViewModel = _layerViewModelLookup[createItemOp.LayerId];
                    existingLayerViewModel.ProjectItems.Add(newProjectItemViewModel);
                    // The item is appended and moved from the last index to its sorted place
                    // within the layer.
                    existingLayerViewModel.ResortItem(existingLayerViewModel.ProjectItems.Count - 1);
                    // Add throws on an item id that already exists, leaving the item in the layer
                    // but not in the lookups.
                    _itemLayerLookup.Add(
                        createItemOp.Item.Id,
                        createItemOp.LayerId);
                    _itemViewModelLookup.Add(
                        createItemOp.Item.Id,
                        newProjectItemViewModel);
                    layersToResort.Add(existingLayerViewModel);
                }
                else if(layerOp is ProjectContentItemUpdateOperationDto updateItemOp)
                {
                    var currentItemLayerId = _itemLayerLookup[updateItemOp.Item.Id];
                    // A differing LayerId in an update means the item moves. The old view model is
                    // dropped and a new one is built in the target layer rather than being moved.
                    if(currentItemLayerId != updateItemOp.LayerId)
                    {
                        // Move from layer 1 to layer 2:
                        var layerViewModel1 = _layerViewModelLookup[currentItemLayerId];
                        var projectItemViewModel1 = _itemViewModelLookup[updateItemOp.Item.Id];
                        layerViewModel1.ProjectItems.Remove(projectItemViewModel1);
                        layersToResort.Add(layerViewModel1);
                        var layerViewModel2 = _layerViewModelLookup[updateItemOp.LayerId];
                        var newProjectItemViewModel = new ProjectItemViewModel(
                            updateItemOp.Item.Id,
                            updateItemOp.Item.Descriptor,
                            updateItemOp.Item.Number,
                            updateItemOp.Item.IsSelected,
                            updateItemOp.Item.IsVisible,
                            GetIconSourceUriForProjectItemType(updateItemOp.Item.ProjectItemType),
                            updateItemOp.Item.IsPinned,
                            this);
                        layerViewModel2.ProjectItems.Add(newProjectItemViewModel);
                        layerViewModel2.ResortItem(layerViewModel2.ProjectItems.Count - 1);
                        // Both lookups are overwritten so later operations in the same batch find
                        // the item in its new layer.
                        _itemLayerLookup[updateItemOp.Item.Id] = updateItemOp.LayerId;
                        _itemViewModelLookup[updateItemOp.Item.Id] = newProjectItemViewModel;
                        layersToResort.Add(layerViewModel2);
                    }
                    else
                    {
                        // Stay in the same layer:
                        var layerViewModel = _layerViewModelLookup[updateItemOp.LayerId];
                        var projectItemViewModel = _itemViewModelLookup[updateItemOp.Item.Id];
                        // Compared before the assignments below, because afterwards the values
                        // would always be equal.
                        var needToResortItem = projectItemViewModel.Descriptor != updateItemOp.Item.Descriptor
                            || projectItemViewModel.Number != updateItemOp.Item.Number;
                        projectItemViewModel.Descriptor = updateItemOp.Item.Descriptor;
                        projectItemViewModel.Number = updateItemOp.Item.Number;
                        projectItemViewModel.IsSelected = updateItemOp.Item.IsSelected;
                        // A null visibility is stored as not visible.
                        projectItemViewModel.IsVisible = updateItemOp.Item.IsVisible ?? false;
                        projectItemViewModel.IsPinned = updateItemOp.Item.IsPinned;
                        // The layer is marked for refresh even when nothing in it changed, because
                        // selection or visibility may have changed.
                        layersToResort.Add(layerViewModel);
                        if(needToResortItem)
                        {
                            var indexOfItem = layerViewModel.ProjectItems.IndexOf(projectItemViewModel);
                            layerViewModel.ResortItem(indexOfItem);
                        }
                    }
                }
                else if(layerOp is ProjectContentItemRemoveOperationDto removeItemOp)
                {
                    // Uses the layer id carried by the operation, not _itemLayerLookup, to find
                    // the layer that holds the item.
                    var layerViewModel = _layerViewModelLookup[removeItemOp.LayerId];
                    var itemViewModel = _itemViewModelLookup[removeItemOp.ItemId];
                    layerViewModel.ProjectItems.Remove(itemViewModel);
                    _itemViewModelLookup.Remove(removeItemOp.ItemId);
                    _itemLayerLookup.Remove(removeItemOp.ItemId);
                    layersToResort.Add(layerViewModel);
                }
                else if(layerOp is ProjectContentShowEmptyLayersOperationDto setShowEmptyLayersOp)
                {
                    // Stored so layers created later start with the same setting, then applied to
                    // every existing layer.
                    _showEmptyLayers = setShowEmptyLayersOp.ShowEmptyLayers;
                    foreach(var layer in Layers)
                    {
                        layer.ShowWhenEmpty = _showEmptyLayers;
                    }
                }
            }

            foreach(var layer in layersToResort)
            {
                // To trigger NotifyPropertyChanged:
                layer.RefreshDerivedProperties();
            }

            // True when no item is visible, including when there are no layers or items at all;
            // with an empty selection the turn-all-on button then shows.
            _contentOnlyContainsInvisibleItems = !Layers
                .Any(layer => layer.ProjectItems.Any(item => item.IsVisible));

            // Refresh the relevant selection flags:
            {
                // Builds one pair per layer that has at least one selected item, holding the layer
                // and its selected items; layers without a selection map to null and are filtered
                // out.
                var layerSelectTuples = Layers
                    .Select(l =>
                    {
                        var selectedItems = l.ProjectItems
                            .Where(item => item.IsSelected)
                            .ToList();
                        if(!selectedItems.Any())
                        {
                            return null;
                        }
                        return new Tuple<ProjectLayerViewModel, List<ProjectItemViewModel>>(
                            l,
                            selectedItems);
                    })
                    .Where(tup => tup != null)
                    .ToList();
                _selectionIsEmpty = !layerSelectTuples.Any();
                // All on an empty sequence gives true, so both flags are true when nothing is
                // selected; the button properties rule that case out through _selectionIsEmpty.
                _selectionOnlyContainsInvisibleItems = layerSelectTuples
                    .SelectMany(tup => tup.Item2)
                    .All(item => !item.IsVisible);
                _selectionOnlyContainsUnpinnedItems = layerSelectTuples
                    .SelectMany(tup => tup.Item2)
                    .All(item => !item.IsPinned);
                foreach(var aLayer in Layers)
                {
                    // A layer accepts a move unless it is the only layer holding selected items.
                    // Example: selection only in A gives A false and B true; selection in A and B
                    // gives both true; empty selection gives false everywhere.
                    aLayer.SelectionCanMoveHere = !_selectionIsEmpty
                        && !layerSelectTuples
                        .Select(tup => tup.Item1)
                        .SequenceEqual(
                            Enumerable
                                .Repeat(aLayer, 1));
                }
            }
        }

        /// <summary>
        /// Call after inserting or renaming a layer at the given index; the helper receives the
        /// whole Layers list together with the comparer below.
        /// </summary>
        private void ResortLayer(
            int indexOfLayerToSort)
            => CollectionMoveHelper.MoveByBinarySearch(
                Layers,
                indexOfLayerToSort,
                CompareLayerViewModelForSorting);

        private static int CompareLayerViewModelForSorting(
            ProjectLayerViewModel layerA,
            ProjectLayerViewModel layerB)
        {
            // Layers with the same renaming right are ordered by name through
            // VersionStringComparer.
            if(layerA.AllowRenaming == layerB.AllowRenaming)
            {
                return VersionStringComparer.GetInstance().Compare(
                    layerA.Name,
                    layerB.Name);
            }

            // Otherwise layers that cannot be renamed sort first. Example: A renamable and B not
            // gives 1, so A goes after B whatever the names.
            if(layerA.AllowRenaming) { return 1; }
            return -1;
        }

        private static string GetIconSourceUriForProjectItemType(
            ProjectItemType projectItemType)
        {
            // Visit stores its result on the shared visitor, so IconSourceUri must be read right
            // after, before any other Visit call.
            IconSourceUriForProjectItemTypeVisitor.Visit(projectItemType);
            return IconSourceUriForProjectItemTypeVisitor.IconSourceUri;
        }

        /// <summary>
        /// The signal value is ignored; every status change clears the tree, whether busy turned on
        /// or off.
        /// </summary>
        private void HandleAppBusyChanged(ObservableBoolean signal) => ResetProjectContent();

        /// <summary>
        /// These store the latest value in the property that the button visibility and paste state
        /// read.
        /// </summary>
        private void HandlePinningAllowedChanged(bool allowPinning) => PinningAllowed = allowPinning;

        private void HandleMultipleTerrainStatesAvailableChanged(bool multipleTstatesAvailable) => MultipleTerrainStatesAvailable = multipleTstatesAvailable;

        private void HandleCanPasteChanged(bool canPaste) => CanPaste = canPaste;

        #region ICommand bindings

        private async void ExecuteHideAllItemsCommand()
        {
            // False hides all items and true shows them, through one service call with no ids.
            await _projectContentFeatureService.SetAllEnabled(
                false);
        }

        private async void ExecuteShowAllItemsCommand()
        {
            await _projectContentFeatureService.SetAllEnabled(
                true);
        }

        /// <summary>
        /// The first argument is the on/off state and the second picks the scope: true for all
        /// items, false for the selection only. Example: turn selection off sends false, false.
        /// </summary>
        private void ExecuteTurnAllOnCommand()
            => _projectContentFeatureService.SetAllFlags(
                true,
                true);

        private void ExecuteTurnAllOffCommand()
            => _projectContentFeatureService.SetAllFlags(
                false,
                true);

        private void ExecuteTurnSelectionOffCommand()
            => _projectContentFeatureService.SetAllFlags(
                false,
                false);

        private void ExecuteTurnSelectionOnCommand()
            => _projectContentFeatureService.SetAllFlags(
                true,
                false);

        /// <summary>
        /// Pin sends true and unpin sends false, with no item ids.
        /// </summary>
        private void ExecutePinSelectionCommand()
            => _projectContentFeatureService.SetRecording(
                true);

        private void ExecuteUnpinSelectionCommand()
            => _projectContentFeatureService.SetRecording(
                false);

        private async void ExecuteSaveLayerChangesCommandAsync()
        {
            // Saves pending layer changes through the layer service.
            await _layerFeatureService.SaveChangesAsync();
        }

        private async void ExecuteCommitProjectContentCommandAsync()
        {
            // Commits project content through the project content service.
            await _projectContentFeatureService.Commit();
        }

        #endregion
    }
}
