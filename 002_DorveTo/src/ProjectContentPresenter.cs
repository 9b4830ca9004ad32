/*
 * Turns change notifications from an observable list into batches of project-content DTOs
 * published on a subject, and carries out batch commands by converting integer ids into items and
 * writing their properties through the style writer. The constructor subscribes to every input
 * stream. Payloads go through GetProjectContentOperationDtos, are merged with filtered pending
 * operations, and are published by OnOperationsReceived. Item-collection changes are diffed
 * against the previous id snapshot in SelectedToolItemsChanged and either published at once or
 * parked in _pendingOperations while the list is deferring changes. The next OnOperationsReceived
 * drains that queue, and the batch commands wrap their writes in a DeferChanges scope.
 */
using System;
using System.Collections.Generic;
using PostSharp.Patterns.Threading;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Project;
using DorveTo.Core.Common.Domain.ProjectContent;
using DorveTo.Core.Common.Domain.Property;
using DorveTo.Core.Common.Toolkit.Observable;
using DorveTo.Core.Resources.L10N.Common;

internal sealed class ProjectContentPresenter : IBatchOperations, IProjectContentChanges, IStartable
{
    private readonly ICurrentValueSource _currentValueSource;
    private readonly IListSelection _listSelection;
    private readonly IFileDialogService _fileDialogService;
    private readonly IObservableList _observableList;
    private readonly IProjectStorageState _projectStorageState;
    private readonly IStyleWriter _styleWriter;
    private readonly IIdConverter _idConverter;
    private readonly IEntityVisitor _entityVisitor;
    private readonly IItemCollection3 _itemCollection;
    private readonly ICollectionQuery _collectionQuery;
    private readonly IEventStreamProvider _eventStreamProvider;
    /// <summary>
    /// Status stream taken from the event-source hub in the constructor and handed out unchanged by
    /// StatusChanges.
    /// </summary>
    private readonly IObservable<ObservableBoolean> _statusObservable;
    /// <summary>
    /// Plain subjects keep no last value, so a subscriber sees only the values emitted after it
    /// subscribes.
    /// </summary>
    private readonly ISubject<List<ProjectContentOperationDto>> _projectContentOperationsSubject = new Subject<List<ProjectContentOperationDto>>();
    /// <summary>
    /// Carries the focused index computed in Commit; it is exposed through OperationCountChanges.
    /// </summary>
    private readonly ISubject<int> _activeLayerSubject = new Subject<int>();
    /// <summary>
    /// Exposed through IsBusyChanges with DistinctUntilChanged, so repeated equal values from
    /// UpdateIsModelLoaded reach subscribers only once.
    /// </summary>
    private readonly ISubject<bool> _isModelLoadedSubject = new Subject<bool>();
    /// <summary>
    /// Exposed through IsReadOnlyChanges, also de-duplicated; fed by SelectedLayerChanged.
    /// </summary>
    private readonly ISubject<bool> _areMultipleLayersSubject = new Subject<bool>();
    /// <summary>
    /// DTOs produced while the observable list is deferring; OnOperationsReceived filters them,
    /// appends them to its own batch and then empties this list.
    /// </summary>
    private readonly List<ProjectContentOperationDto> _pendingOperations = new List<ProjectContentOperationDto>();
    /// <summary>
    /// Id snapshot from the last item-collection change; SelectedToolItemsChanged diffs against it
    /// and then replaces the whole set.
    /// </summary>
    private HashSet<int> _projectToolItemIds = new HashSet<int>();

    public ProjectContentPresenter(
        ICurrentValueSource currentValueSource,
        IListSelection listSelection,
        IFileDialogService fileDialogService,
        IObservableList observableList,
        IProjectStorageState projectStorageState,
        IStyleWriter styleWriter,
        IIdConverter idConverter,
        IEntityVisitor entityVisitor,
        IItemCollection3 itemCollection,
        EventSourceHub eventSourceHub,
        ICollectionQuery collectionQuery,
        IEventStreamProvider eventStreamProvider)
    {
        _currentValueSource = currentValueSource;
        _listSelection = listSelection;
        _fileDialogService = fileDialogService;
        _observableList = observableList;
        _projectStorageState = projectStorageState;
        _styleWriter = styleWriter;
        _idConverter = idConverter;
        _entityVisitor = entityVisitor;
        _itemCollection = itemCollection;
        _collectionQuery = collectionQuery;
        _eventStreamProvider = eventStreamProvider;

        // Each list change runs the full convert, merge and publish path in OnOperationsReceived.
        observableList.ObserveChanges().Subscribe(OnOperationsReceived);

        _statusObservable = eventSourceHub.GetStatusChanges();

        currentValueSource.CurrentChanges().Subscribe(OnCurrentChanged);

        // The dirty value passed in is ignored; UpdateIsModelLoaded reads the current value and
        // IsDirty again itself.
        projectStorageState.ObserveIsDirty().Subscribe(r => { UpdateIsModelLoaded(); });

        // Name, status and the third stream all trigger the same recount of the item set.
        eventStreamProvider.NameChanges().Subscribe(u => SelectedLayerChanged());
        eventStreamProvider.StatusChanges().Subscribe(u => SelectedLayerChanged());
        eventStreamProvider.BooChanges().Subscribe(u => SelectedLayerChanged());

        _itemCollection.GetItemChanges().Subscribe(SelectedToolItemsChanged);
    }

    /// <summary>
    /// UseThreadAffinity is the PostSharp threading aspect that ties calls on these members to the
    /// object's owning thread.
    /// </summary>
    [UseThreadAffinity]
    IObservable<List<ProjectContentOperationDto>> IProjectContentChanges.OperationsChanges() => _projectContentOperationsSubject;

    [UseThreadAffinity]
    IObservable<int> IProjectContentChanges.OperationCountChanges() => _activeLayerSubject;

    [UseThreadAffinity]
    IObservable<bool> IProjectContentChanges.IsBusyChanges() => _isModelLoadedSubject.DistinctUntilChanged();

    [UseThreadAffinity]
    IObservable<bool> IProjectContentChanges.IsReadOnlyChanges() => _areMultipleLayersSubject.DistinctUntilChanged();

    [UseThreadAffinity]
    IObservable<ObservableBoolean> IProjectContentChanges.StatusChanges() => _statusObservable;

    [UseThreadAffinity]
    Task IBatchOperations.DeleteItems(IReadOnlyCollection<int> ids)
    {
        // The converted items are passed to AddRange of the item collection; nothing else is
        // changed here.
        var items = _idConverter.FromIds(ids);
        _itemCollection.AddRange(items);
        return Task.CompletedTask;
    }

    [UseThreadAffinity]
    Task IBatchOperations.MoveItems(IReadOnlyCollection<int> ids)
    {
        // Every id is wrapped in an ItemSelection with a null second argument before being handed
        // to AddItems as an array.
        var selections = _idConverter.FromIds(ids).Select(x => new ItemSelection(x, null));
        _itemCollection.AddItems(selections.ToArray());
        return Task.CompletedTask;
    }

    [UseThreadAffinity]
    Task IBatchOperations.CopyItems(IReadOnlyCollection<int> ids)
    {
        var selections = _idConverter.FromIds(ids).Select(x => new ItemSelection(x, null));
        _itemCollection.RemoveItems(selections);
        return Task.CompletedTask;
    }

    [UseThreadAffinity]
    Task IBatchOperations.SetItemsVisible(IReadOnlyCollection<int> ids, bool isVisible)
    {
        // Items that do not implement IVisibleItem are skipped silently by the loop below.
        var selections = _idConverter.FromIds(ids).Select(x => new ItemSelection(x, null));

        // DeferChanges groups the writes; while it is active SelectedToolItemsChanged queues its
        // DTOs instead of publishing them.
        using (_observableList.DeferChanges())
        {
            foreach (var selection in selections)
            {
                if (selection.SelectedItem is IVisibleItem visibleItem)
                {
                    _styleWriter.SetItemChecked(visibleItem, isVisible);
                }
            }
        }

        return Task.CompletedTask;
    }

    [UseThreadAffinity]
    Task IBatchOperations.SetItemsLocked(IReadOnlyCollection<int> ids, bool isLocked)
    {
        var selections = _idConverter.FromIds(ids).Select(x => new ItemSelection(x, null));
        // Locking writes GetCount as the height and unlocking writes GetIndex.
        // GetProjectContentItemDto reports IsPinned when the height equals GetCount, so locked
        // items show as pinned.
        var height = isLocked ? _eventStreamProvider.GetCount() : _eventStreamProvider.GetIndex();

        using (_observableList.DeferChanges())
        {
            foreach (var selection in selections)
            {
                _styleWriter.SetItemHeight(selection.SelectedItem, height);
            }
        }

        return Task.CompletedTask;
    }

    [UseThreadAffinity]
    Task IBatchOperations.InsertItem(int id, string label, int? index)
    {
        var item = _idConverter.FromId(id);
        // An id that does not resolve makes this a no-op that still completes.
        if (item != null)
        {
            using (_observableList.DeferChanges())
            {
                _styleWriter.SetItemLabel(item, label);
                // A null index is passed through to SetItemIndex as is.
                _styleWriter.SetItemIndex(item, index);
            }
        }

        return Task.CompletedTask;
    }

    [UseThreadAffinity]
    async Task IBatchOperations.Initialize()
    {
        // Both Initialize entry points run the same confirm-and-remove routine.
        await ConfirmDeleteAsync();
    }

    async Task IStartable.Initialize()
    {
        await ConfirmDeleteAsync();
    }

    [UseThreadAffinity]
    Task IBatchOperations.RemoveItem(int index)
    {
        // Focus moves only when the index is selected and GetSelectedCount differs from it. For
        // example, selected index 2 with a count of 3 moves focus to 2, while a count of 2 leaves
        // focus alone.
        if (_listSelection.IsSelectedAt(index) && _listSelection.GetSelectedCount() != index)
        {
            _listSelection.SetFocusIndex(index);
        }

        return Task.CompletedTask;
    }

    [UseThreadAffinity]
    Task IBatchOperations.AssignItems(int width, IEnumerable<int> ids)
    {
        // The collection is cleared before the writes and refilled with the same items afterwards.
        _itemCollection.Clear();
        // ToList materialises the ids once, so the loop and AddRange below work on the same item
        // instances.
        var items = _idConverter.FromIds(ids).ToList();

        using (_observableList.DeferChanges())
        {
            foreach (var item in items)
            {
                // The width value is compared with each item's layer id, and only items that
                // differ are written.
                if (item.GetLayerId() != width)
                {
                    _styleWriter.SetItemWidth(item, width);
                }
            }
        }

        _itemCollection.AddRange(items);
        return Task.CompletedTask;
    }

    [UseThreadAffinity]
    Task IBatchOperations.SetAllEnabled(bool isEnabled)
    {
        _listSelection.SetMultiSelect(isEnabled);
        return Task.CompletedTask;
    }

    [UseThreadAffinity]
    Task IBatchOperations.SetAllFlags(bool isChecked, bool allItems)
    {
        // With allItems set, the whole collection is queried with a null argument; otherwise only
        // the base items of the item collection are changed.
        IReadOnlyCollection<IPropertyProvider> items = allItems
            ? _collectionQuery.GetItemsOrDefault(null)
            : _itemCollection.GetBaseItems();

        using (_observableList.DeferChanges())
        {
            foreach (var item in items)
            {
                _styleWriter.SetItemChecked(item, isChecked);
            }
        }

        return Task.CompletedTask;
    }

    [UseThreadAffinity]
    Task IBatchOperations.SetRecording(bool isRecording)
    {
        // Same height rule as SetItemsLocked, applied to every base item instead of to a list of
        // ids.
        var height = isRecording ? _eventStreamProvider.GetCount() : _eventStreamProvider.GetIndex();

        using (_observableList.DeferChanges())
        {
            foreach (var item in _itemCollection.GetBaseItems())
            {
                _styleWriter.SetItemHeight(item, height);
            }
        }

        return Task.CompletedTask;
    }

    [UseThreadAffinity]
    Task IBatchOperations.Commit()
    {
        int index;

        // The lookup and the focus change run inside one deferred scope; the index is read outside
        // it for publishing.
        using (_observableList.DeferChanges())
        {
            index = _listSelection.IndexOfName(StringResources.NewLayer);
            _listSelection.SetFocusIndex(index);
        }

        // Blocks the calling thread for 100 ms before the index is emitted, since the method
        // itself is synchronous.
        Thread.Sleep(100);
        _activeLayerSubject.OnNext(index);
        return Task.CompletedTask;
    }

    private void UpdateIsModelLoaded()
    {
        var current = _currentValueSource.GetCurrent();
        // True only when the current value is Loaded or Saved and the project is not dirty. For
        // example, Saved with IsDirty true yields false.
        var isModelLoaded = (current == LogCategory2.Loaded || _currentValueSource.GetCurrent() == LogCategory2.Saved) &&
                            !_projectStorageState.IsDirty();

        _isModelLoadedSubject.OnNext(isModelLoaded);
    }

    private void OnCurrentChanged(LogCategory2 _)
    {
        UpdateIsModelLoaded();
    }

    private void SelectedLayerChanged()
    {
        // One entry yields false and two or more yield true.
        var areMultipleLayers = _eventStreamProvider.GetItemSet().Count > 1;

        _areMultipleLayersSubject.OnNext(areMultipleLayers);
    }

    private void SelectedToolItemsChanged(IEnumerable<ITreeNode> projectItems)
    {
        // ToHashSet collapses duplicate ids coming from the tree nodes.
        var actualIds = _idConverter.ToIds(projectItems.Select(x => x.SelectedItem)).ToHashSet();
        var notUpdatedIds = _projectToolItemIds;

        var ids = new List<int>();

        // This and the next loop build the symmetric difference. Previous {1,2} and actual {2,3}
        // give ids [3,1], and unchanged id 2 produces no DTO.
        foreach (var actualId in actualIds)
        {
            if (!notUpdatedIds.Contains(actualId))
            {
                ids.Add(actualId);
            }
        }

        foreach (var notUpdatedId in notUpdatedIds)
        {
            if (!actualIds.Contains(notUpdatedId))
            {
                ids.Add(notUpdatedId);
            }
        }

        // The snapshot is replaced before the DTOs are built, so the next change diffs against
        // this set.
        _projectToolItemIds = actualIds;

        var operations = new List<ProjectContentOperationDto>();

        foreach (var id in ids)
        {
            var item = _idConverter.FromId(id);

            // Ids that no longer resolve, such as removed items, and items whose IsReadOnly is
            // false produce no DTO.
            if (item != null && item.IsReadOnly())
            {
                var operation = new ProjectContentItemUpdateOperationDto { Item = GetProjectContentItemDto(item, id), LayerId = item.GetLayerId() };
                operations.Add(operation);
            }
        }

        if (operations.Any())
        {
            // While a deferral is open the DTOs wait in _pendingOperations until the next list
            // notification.
            if (_observableList.IsDeferring())
            {
                _pendingOperations.AddRange(operations);
            }
            else
            {
                _projectContentOperationsSubject.OnNext(operations);
            }
        }
    }

    private List<ProjectContentOperationDto> GetProjectContentOperationDtos(IReadOnlyList<IPayloadReceiver> operations)
    {
        var operationDtos = new List<ProjectContentOperationDto>();

        // The selected count is compared with each layer version below to set IsActive.
        var activeLayerId = _listSelection.GetSelectedCount();

        foreach (var operation in operations)
        {
            // Cases are tested in order, so a payload matching several interfaces takes the first
            // matching branch; a payload matching none is dropped.
            switch (operation)
            {
                case IAcceptor layerAddOperation:
                {
                    // New layers are always reported inactive. A version of -1 turns off
                    // AllowRenaming here and in both update branches.
                    var operationDto = new ProjectContentLayerCreateOperationDto
                    {
                        Layer = new ProjectContentLayerDto
                        {
                            AllowRenaming = layerAddOperation.GetVersion() != -1,
                            Id = layerAddOperation.GetVersion(),
                            IsActive = false,
                            Name = layerAddOperation.GetCode()
                        }
                    };
                    operationDtos.Add(operationDto);
                    break;
                }

                case IDescribedPayload layerDescribedOperation:
                {
                    // Update DTO whose name comes from GetDescription.
                    var operationDto = new ProjectContentLayerUpdateOperationDto
                    {
                        Layer = new ProjectContentLayerDto
                        {
                            AllowRenaming = layerDescribedOperation.GetVersion() != -1,
                            Id = layerDescribedOperation.GetVersion(),
                            IsActive = activeLayerId == layerDescribedOperation.GetVersion(),
                            Name = layerDescribedOperation.GetDescription()
                        }
                    };
                    operationDtos.Add(operationDto);
                    break;
                }

                case ILayerRenamePayload layerRenameOperation:
                {
                    // Produces the same update DTO shape as the branch above, but the name comes
                    // from GetCode.
                    var operationDto = new ProjectContentLayerUpdateOperationDto
                    {
                        Layer = new ProjectContentLayerDto
                        {
                            AllowRenaming = layerRenameOperation.GetVersion() != -1,
                            Id = layerRenameOperation.GetVersion(),
                            IsActive = activeLayerId == layerRenameOperation.GetVersion(),
                            Name = layerRenameOperation.GetCode()
                        }
                    };
                    operationDtos.Add(operationDto);
                    break;
                }

                case ILayerRemovePayload layersRemoveOperation:
                {
                    var operationDto = new ProjectContentLayerRemoveOperationDto
                    {
                        LayerId = layersRemoveOperation.GetVersion()
                    };
                    operationDtos.Add(operationDto);

                    break;
                }

                // The payload's index becomes the item id, and the layer comes from the item
                // context.
                case IGroupItem itemAddOperation:
                {
                    var operationDto = new ProjectContentItemCreateOperationDto
                    {
                        Item = GetProjectContentItemDto(itemAddOperation.GetItemContext(), itemAddOperation.GetIndex()),
                        LayerId = itemAddOperation.GetItemContext().GetLayerId()
                    };
                    operationDtos.Add(operationDto);
                    break;
                }

                case IPropertyDescriptor itemPropertyOperation:
                {
                    // Property changes are forwarded only for read-only items and only for these
                    // five property types; any other change produces nothing.
                    if (itemPropertyOperation.GetItemContext().IsReadOnly() &&
                        (itemPropertyOperation.GetPropertyType() == PropertyType.LayerId ||
                         itemPropertyOperation.GetPropertyType() == PropertyType.Descriptor ||
                         itemPropertyOperation.GetPropertyType() == PropertyType.Number ||
                         itemPropertyOperation.GetPropertyType() == PropertyType.IsVisible ||
                         itemPropertyOperation.GetPropertyType() == PropertyType.TerrainStateId))
                    {
                        var operationDto = new ProjectContentItemUpdateOperationDto
                        {
                            Item = GetProjectContentItemDto(itemPropertyOperation.GetItemContext(), itemPropertyOperation.GetIndex()),
                            LayerId = itemPropertyOperation.GetItemContext().GetLayerId()
                        };
                        operationDtos.Add(operationDto);
                    }

                    break;
                }

                case IItemHandle itemRemoveOperation:
                {
                    // The remove DTO carries only the ids; the layer is still read from the item
                    // context.
                    var operationDto = new ProjectContentItemRemoveOperationDto
                    {
                        ItemId = itemRemoveOperation.GetIndex(),
                        LayerId = itemRemoveOperation.GetItemContext().GetLayerId()
                    };
                    operationDtos.Add(operationDto);
                    break;
                }

                case IVisibleItem2 showEmptyLayersOperation:
                    operationDtos.Add(new ProjectContentShowEmptyLayersOperationDto { ShowEmptyLayers = showEmptyLayersOperation.IsVisible });
                    break;
            }
        }

        return operationDtos;
    }

    private ProjectContentItemDto GetProjectContentItemDto(IPropertyProvider item, int itemId)
    {
        // The visitor is created per call and reports the item type after Accept has run.
        var visitor = new ProjectItemTypeVisitor3();
        item.Accept(visitor);
        var projectItemType = visitor.GetItemType();

        // IsVisible stays null for items that are not IVisibleItem, and IsSelected reflects
        // whether the item collection holds the item as a base item.
        return new ProjectContentItemDto
        {
            Id = itemId,
            Descriptor = item.GetName(),
            Number = item.GetOrder(),
            ProjectItemType = projectItemType,
            IsVisible = (item as IVisibleItem)?.IsVisible,
            IsPinned = _eventStreamProvider.GetCount() == item.GetHeight(),
            IsSelected = _itemCollection.ContainsBaseItem(item)
        };
    }

    private async Task ConfirmDeleteAsync()
    {
        // ToList takes the snapshot before the collection is emptied below, so the loops still see
        // the original items.
        var items = _itemCollection.GetItems().ToList();
        if (items.Count == 0)
        {
            return;
        }

        // Confirmation is asked only when some selected item's height equals GetCount, the same
        // test that marks an item pinned. Declining leaves everything unchanged.
        if (items.Any(x => x.SelectedItem.GetHeight() == _eventStreamProvider.GetCount()))
        {
            var confirmed = await _fileDialogService.ExistsAsync(
                MessageResources.DeletePinnedItemWarning_Message,
                MessageResources.DeletePinnedItemWarning_Caption);
            if (!confirmed)
            {
                return;
            }
        }

        // Passing an empty array to AddRange runs before any removal takes place.
        _itemCollection.AddRange(Array.Empty<IPropertyProvider>());

        using (_observableList.DeferChanges())
        {
            var entities = new List<IPropertyProvider>();
            var groups = new List<ITreeNode>();

            foreach (var item in items)
            {
                // Nodes with no child list are removed as plain entities, and nodes with children
                // are handled as groups.
                if (item.GetItems() == null)
                {
                    entities.Add(item.SelectedItem);
                }
                else
                {
                    groups.Add(item);
                }
            }

            // Entities are removed before the groups are processed, so an exception thrown for a
            // group leaves that removal in place.
            _entityVisitor.Remove(entities);

            foreach (var group in groups)
            {
                // Each group must be a point symbol; its polyline segments are set from the
                // children that are IPlottedItem.
                if (group.SelectedItem is IPointSymbol pointSymbol)
                {
                    _styleWriter.SetPolylineSegments(pointSymbol, group.GetItems().OfType<IPlottedItem>());
                }
                else
                {
                    // Any other group kind ends the routine with an InvalidOperationException, and
                    // the using block still closes the deferral.
                    throw new InvalidOperationException(StringResolver.ResolveString(-1973153900));
                }
            }
        }
    }

    private List<ProjectContentOperationDto> FilterPendingOperations(List<ProjectContentOperationDto> operations)
    {
        var filteredOperations = new List<ProjectContentOperationDto>();

        foreach (var operation in operations)
        {
            switch (operation)
            {
                case ProjectContentItemUpdateOperationDto itemUpdateOperation:
                    // Item DTOs are kept only while their id still resolves to an item.
                    if (_idConverter.FromId(itemUpdateOperation.Item.Id) != null)
                    {
                        filteredOperations.Add(itemUpdateOperation);
                    }

                    break;

                case ProjectContentItemRemoveOperationDto itemRemoveOperation:
                    if (_idConverter.FromId(itemRemoveOperation.ItemId) != null)
                    {
                        filteredOperations.Add(itemRemoveOperation);
                    }

                    break;

                case ProjectContentLayerUpdateOperationDto layerUpdateOperation:
                    // Layer DTOs are kept only when IsSelectedAt is true for their layer id.
                    if (_listSelection.IsSelectedAt(layerUpdateOperation.Layer.Id))
                    {
                        filteredOperations.Add(layerUpdateOperation);
                    }

                    break;

                case ProjectContentLayerRemoveOperationDto layerRemoveOperation:
                    if (_listSelection.IsSelectedAt(layerRemoveOperation.LayerId))
                    {
                        filteredOperations.Add(layerRemoveOperation);
                    }

                    break;

                default:
                    // Create and show-empty-layers DTOs always pass through.
                    filteredOperations.Add(operation);
                    break;
            }
        }

        return filteredOperations;
    }

    private void OnOperationsReceived(IReadOnlyList<IPayloadReceiver> operations)
    {
        var operationDtos = GetProjectContentOperationDtos(operations);
        var pendingOperationDtos = FilterPendingOperations(_pendingOperations);
        // Queued DTOs are appended after the fresh ones, so the fresh ones come first in the
        // published batch.
        operationDtos.AddRange(pendingOperationDtos);
        // The queue is emptied even when filtering removed every entry.
        _pendingOperations.Clear();

        // Nothing is published when neither source produced a DTO.
        if (operationDtos.Any())
        {
            _projectContentOperationsSubject.OnNext(operationDtos);
        }
    }
}
