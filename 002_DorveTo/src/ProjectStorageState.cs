using System;
using System.IO;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using DorveTo.Core.Common.Domain.Storage;

/// <summary>
/// Holds the open project and tells its state: title, location, storage and unsaved changes. A
/// new selection is told to the observers when NotifyChanged is called.
/// </summary>
internal sealed class ProjectStorageState : IEditableSlot, IProjectStorageState
{
    private readonly BehaviorSubject<IOpenProject> _changes = new BehaviorSubject<IOpenProject>(null);

    private IOpenProject _selection;

    bool IEditableSlot.HasPending() => _selection != null;

    IOpenProject IEditableSlot.GetSelection() => _selection;

    void IEditableSlot.SetSelection(IOpenProject project)
    {
        _selection = project;
    }

    void IEditableSlot.ClearSelection()
    {
        _selection = null;
        _changes.OnNext(null);
    }

    void IEditableSlot.NotifyChanged()
    {
        _changes.OnNext(_selection);
    }

    IObservable<string> IProjectStorageState.ObserveTitle() => _changes.Select(p => p?.GetTitle()).DistinctUntilChanged();

    IObservable<bool> IProjectStorageState.ObserveIsDirty() => _changes.Select(p => p != null && p.HasChanges()).DistinctUntilChanged();

    IObservable<bool> IProjectStorageState.ObserveIsReadOnly() => _changes.Select(p => p != null && p.GetPendingFlag()).DistinctUntilChanged();

    IObservable<string> IProjectStorageState.ObserveLocation() => _changes.Select(p => p?.GetLocalFileFullName()).DistinctUntilChanged();

    IObservable<ProjectStorageInfo> IProjectStorageState.ObserveStorageInfo() => _changes.Select(p => p?.GetStorageInfo());

    bool IProjectStorageState.IsOpen() => _selection != null;

    bool IProjectStorageState.IsDirty() => _selection != null && _selection.HasChanges();

    string IProjectStorageState.GetTitle() => _selection?.GetTitle();

    string IProjectStorageState.GetLocation() => _selection?.GetLocalFileFullName();

    /// <summary>
    /// The folder of the project file, where its imported files are kept.
    /// </summary>
    string IProjectStorageState.GetFileName()
    {
        var localFileFullName = _selection?.GetLocalFileFullName();

        return string.IsNullOrEmpty(localFileFullName) ? null : Path.GetDirectoryName(localFileFullName);
    }

    string IProjectStorageState.GetDisplayName()
    {
        var localFileFullName = _selection?.GetLocalFileFullName();

        return string.IsNullOrEmpty(localFileFullName) ? null : Path.GetFileNameWithoutExtension(localFileFullName);
    }

    ProjectStorageInfo IProjectStorageState.GetStorageInfo() => _selection?.GetStorageInfo();
}
