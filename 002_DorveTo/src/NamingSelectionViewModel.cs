/*
 * Works out the one project item type the current selection stands for and publishes that type's
 * naming info to subscribers. It also lets callers change that type's prefix, index or enabled
 * flag, or copy its descriptor and type order onto the selected items. Selection changes and
 * project item type changes recompute the current type. Dirty notifications from the naming
 * settings republish its info. SendNamingInfo publishes only while the critical-section flag
 * reports open, and the setters hold a closed scope around their writes to the settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.NamingInfo;
using DorveTo.Core.Common.Domain.Project;

internal sealed class NamingSelectionViewModel : INamingSelectionService
{
    /// <summary>
    /// Exposed as NamingInfoChanged; null is published whenever no single type is current.
    /// </summary>
    private readonly ISubject<NamingInfo?> _namingInfoSubject = new Subject<NamingInfo?>();
    private readonly IProjectNamingSettings _loadedProjectStructureSelectionModule;
    private readonly IProjectModeProvider _selectedTreeItemMergingModule;
    private readonly IProjectItemNamer _projectItemNamer;
    private readonly IItemCollection3 _selectedProjectItemCollectionModule;
    /// <summary>
    /// Created with true, and each of Rename, SetItemIndex and SetItemEnabled closes it for the
    /// duration of its write.
    /// </summary>
    private readonly CriticalSectionFlag _repeatOperationLimiter;
    private readonly IStyleWriter _hierarchicalItemHierarchyProjectModificationModule;
    private readonly IObservableList _loadedProjectSynchronizationRepeatLimiter;

    public IObservable<NamingInfo?> NamingInfoChanged { get; }
    /// <summary>
    /// Null when the mode provider has no current type and the selection is empty or mixes types.
    /// </summary>
    private ProjectItemType? _projectItemType;

    public NamingSelectionViewModel(IProjectNamingSettings loadedProjectStructureSelectionModule, IProjectModeProvider selectedTreeItemMergingModule, IProjectItemNamer projectItemNamer, IObservableList loadedProjectSynchronizationRepeatLimiter, IStyleWriter hierarchicalItemHierarchyProjectModificationModule, IItemCollection3 selectedProjectItemCollectionModule)
    {
        _loadedProjectStructureSelectionModule = loadedProjectStructureSelectionModule;
        _selectedTreeItemMergingModule = selectedTreeItemMergingModule;
        _projectItemNamer = projectItemNamer;
        _selectedProjectItemCollectionModule = selectedProjectItemCollectionModule;
        _loadedProjectSynchronizationRepeatLimiter = loadedProjectSynchronizationRepeatLimiter;
        _hierarchicalItemHierarchyProjectModificationModule = hierarchicalItemHierarchyProjectModificationModule;
        _repeatOperationLimiter = new CriticalSectionFlag(true);
        NamingInfoChanged = _namingInfoSubject;
        // The subscriptions returned here are not stored, so they stay active for as long as their
        // sources keep them.
        selectedProjectItemCollectionModule.GetItemChanges().Subscribe(_ => UpdateVisibleName());
        loadedProjectStructureSelectionModule.ObserveDirty().Subscribe(_ => SendNamingInfo());
        selectedTreeItemMergingModule.ProjectItemTypeChanges().Subscribe(_ => UpdateSelectedTreeItemNamingInfo());
    }

    private void SendNamingInfo()
    {
        if (_repeatOperationLimiter.IsOpen())
        {
            var namingInfo = _projectItemType == null
                ? null
                : _loadedProjectStructureSelectionModule.GetNamingInfo(_projectItemType.Value);
            _namingInfoSubject.OnNext(namingInfo);
        }
    }

    private void UpdateSelectedTreeItemNamingInfo()
    {
        // The mode provider's current type takes precedence, and the selection is inspected only
        // when it returns null.
        var projectItem = _selectedTreeItemMergingModule.CurrentProjectItemType() ?? FindOnlySelectedProjectItemTypeOrNull(GetSelectedItems().Select(item => item.SelectedItem).ToList());
        SetProjectItemType(projectItem);
    }

    private void SetProjectItemType(ProjectItemType? projectItemType)
    {
        // Publishes only on an actual change, so selecting different items of the same type sends
        // nothing.
        if (_projectItemType != projectItemType)
        {
            _projectItemType = projectItemType;
            var namingInfo = projectItemType == null ? null : _loadedProjectStructureSelectionModule.GetNamingInfo(projectItemType.Value);
            _namingInfoSubject.OnNext(namingInfo);
        }
    }

    /// <summary>
    /// Returns the shared type, or null for an empty or mixed selection. For example, [A] gives A,
    /// [A, A] gives A and [A, A, B] gives null.
    /// </summary>
    private static ProjectItemType? FindOnlySelectedProjectItemTypeOrNull(in IReadOnlyCollection<IPropertyProvider> selectedItems)
    {
        if (selectedItems.Count == 0)
        {
            return null;
        }

        // One visitor is reused for every item, so GetItemType is read right after each Accept,
        // before the next item overwrites it.
        var projectItemTypeVisitor = new ProjectItemTypeVisitor3();
        var projectItemsTypes = selectedItems.Select(selectedItem =>
        {
            selectedItem.Accept(projectItemTypeVisitor);
            return projectItemTypeVisitor.GetItemType();
        }).ToList();
        var onlyProjectItem = projectItemsTypes[0];

        for (var i = 1; i < projectItemsTypes.Count; i++)
        {
            if (projectItemsTypes[i] != onlyProjectItem)
            {
                return null;
            }
        }

        return onlyProjectItem;
    }


    private void ChangeNames()
    {
        if (_projectItemType != null)
        {
            // The deferral is held across the whole loop and disposed when the if block ends.
            using var _ = _loadedProjectSynchronizationRepeatLimiter.DeferChanges();


            // The descriptor is read once and the same value is written as the label of every
            // selected item.
            var newName = _loadedProjectStructureSelectionModule.GetNamingInfo(_projectItemType.Value).Descriptor;
            foreach (var hierarchicalItem in GetSelectedItems())
            {
                _hierarchicalItemHierarchyProjectModificationModule.SetItemLabel(hierarchicalItem.SelectedItem, newName);
            }
        }
    }

    private void ChangeNameVisibilities()
    {
        if (_projectItemType != null)
        {
            using var _ = _loadedProjectSynchronizationRepeatLimiter.DeferChanges();
            foreach (var selectedItem in GetSelectedItems().Select(item => item.SelectedItem))
            {
                // The type order does not depend on the item, so every selected item receives the
                // same index.
                var typeOrder = _projectItemNamer.GetTypeOrder(_projectItemType.Value);
                _hierarchicalItemHierarchyProjectModificationModule.SetItemIndex(selectedItem, typeOrder);
            }
        }
    }

    private IReadOnlyCollection<ITreeNode> GetSelectedItems() => _selectedProjectItemCollectionModule.GetItems();

    private void UpdateVisibleName()
    {
        UpdateSelectedTreeItemNamingInfo();
    }

    /// <summary>
    /// Does nothing when no type is current; the work runs synchronously and an already completed
    /// task is returned.
    /// </summary>
    public Task Rename(string name)
    {
        if (_projectItemType != null)
        {
            using var _ = _repeatOperationLimiter.CloseScope();
            _loadedProjectStructureSelectionModule.SetItemPrefix(_projectItemType.Value, name);
        }

        return Task.CompletedTask;
    }

    public Task ApplyDescriptors()
    {
        ChangeNames();

        return Task.CompletedTask;
    }

    public Task ApplyTypes()
    {
        ChangeNameVisibilities();

        return Task.CompletedTask;
    }

    /// <summary>
    /// Like Rename, this writes to the naming settings for the current type rather than to the
    /// selected items.
    /// </summary>
    public Task SetItemIndex(int index)
    {
        if (_projectItemType != null)
        {
            using var _ = _repeatOperationLimiter.CloseScope();
            _loadedProjectStructureSelectionModule.SetItemIndex(_projectItemType.Value, index);
        }

        return Task.CompletedTask;
    }

    public Task SetItemEnabled(bool enabled)
    {
        if (_projectItemType != null)
        {
            using var _ = _repeatOperationLimiter.CloseScope();
            _loadedProjectStructureSelectionModule.SetItemEnabled(_projectItemType.Value, enabled);
        }

        return Task.CompletedTask;
    }
}
