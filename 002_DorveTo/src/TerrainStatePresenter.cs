/*
 * Exposes terrain states as observable streams and carries out activate, add, rename and delete
 * through explicit IAccessService members that forward to private methods. The state list is
 * rebuilt and re-sorted whenever the name, status, detail or Boo stream of `states` fires. The
 * editing and read-only flags are derived from the storage lock stream. Add and rename show a
 * dialog and return false on a name clash, while delete asks for confirmation only when properties
 * are attached to the state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using DorveTo.Core.Common.Toolkit.Observable;
using DorveTo.Core.Resources.L10N.Biz;

internal sealed class TerrainStatePresenter : IAccessService, ITerrainStateQueries
{
    private readonly IFileDialogService dialogs;
    private readonly IObservableList stateList;
    private readonly IStyleWriter styleWriter;
    private readonly IEntityVisitor entityVisitor;
    private readonly ICollectionQuery propertyQuery;
    private readonly IEventStreamProvider states;
    private readonly IObservable<IReadOnlyList<KeyValuePair<int, string>>> stateItems;
    private readonly IObservable<int> currentStateId;
    private readonly IObservable<bool> isEditing;
    private readonly IObservable<bool> isReadOnly;

    public TerrainStatePresenter(
        ICurrentValueSource currentValueSource,
        IFileDialogService dialogs,
        IObservableList stateList,
        IProjectStorageState storageState,
        IStyleWriter styleWriter,
        IEntityVisitor entityVisitor,
        ICollectionQuery propertyQuery,
        IEventStreamProvider states)
    {
        this.dialogs = dialogs;
        this.stateList = stateList;
        this.styleWriter = styleWriter;
        this.entityVisitor = entityVisitor;
        this.propertyQuery = propertyQuery;
        this.states = states;

        currentStateId = states.ValueChanges();
        // Each of the four streams discards its payload and re-reads the whole set, so a single
        // change always yields a complete, freshly sorted list.
        stateItems = Observable.Merge(
            states.NameChanges().Select(_ => GetSortedStates()),
            states.StatusChanges().Select(_ => GetSortedStates()),
            states.DetailChanges().Select(_ => GetSortedStates()),
            states.BooChanges().Select(_ => GetSortedStates()));

        // The current value is read only when the lock stream emits, not when it changes. For
        // example, an unlocked project emits true only if the current value is Terrain or
        // TerrainState at that moment. DistinctUntilChanged drops repeated values.
        isEditing = storageState.ObserveIsReadOnly()
            .Select(locked => !locked
                && (currentValueSource.GetCurrent() == LogCategory2.Terrain
                    || currentValueSource.GetCurrent() == LogCategory2.TerrainState))
            .DistinctUntilChanged();
        // Emits the negation of the lock flag, so an unlocked project gives true.
        isReadOnly = storageState.ObserveIsReadOnly()
            .Select(locked => !locked)
            .DistinctUntilChanged();
    }

    IObservable<IReadOnlyList<KeyValuePair<int, string>>> ITerrainStateQueries.StateItems => stateItems;

    IObservable<int> ITerrainStateQueries.CurrentStateId => currentStateId;

    IObservable<bool> ITerrainStateQueries.IsEditing => isEditing;

    IObservable<bool> ITerrainStateQueries.IsReadOnly => isReadOnly;

    Task IAccessService.SetTimeout(int stateId) => ActivateState(stateId);

    Task<bool> IAccessService.CheckKey(string stateName) => AddStateCore(stateName);

    Task<bool> IAccessService.CheckAccess(int stateId, string newName) => RenameStateCore(stateId, newName);

    Task IAccessService.DismissNotification(int stateId) => DeleteStateCore(stateId);

    private IReadOnlyList<KeyValuePair<int, string>> GetSortedStates()
    {
        List<KeyValuePair<int, string>> entries = states.GetItemSet().Select(CreateEntry).ToList();
        // Entries are ordered by name with the comparer from VersionStringComparer.GetInstance(),
        // not by id.
        return entries.OrderBy(entry => entry.Value, VersionStringComparer.GetInstance()).ToList();
    }

    private KeyValuePair<int, string> CreateEntry(int stateId)
    {
        return new KeyValuePair<int, string>(stateId, states.GetNameAt(stateId));
    }

    private Task ActivateState(int stateId)
    {
        states.SetIndex(stateId);
        return Task.CompletedTask;
    }

    private async Task<bool> AddStateCore(string stateName)
    {
        ResourceLoader.CreateReader().Trace(
            ResourceLoader.GetResourceStream(),
            ",9e:Z-RQAN",
            new object[] { LogCategory2.Terrain, LogCategory2.TerrainState, StringResolver.ResolveString(-1973156538) });

        // On a clash nothing is added. The dialog is awaited and false is returned.
        if (states.HasName(stateName))
        {
            string message = string.Format(GroupLayerResources.TerrainStateDuplicateNameMessage, stateName);
            string caption = GroupLayerResources.AddTerrainStateCaption;
            await dialogs.RenameAsync(message, caption);
            return false;
        }

        int stateId = states.Add(stateName);
        // The name is read back through the new id, and that stored name is what goes into the
        // metric entry.
        string name = states.GetNameAt(stateId);

        var entries = new List<IReportEntry>();
        var entry = new MetricEntry<string>();
        entry.Name = StringResolver.ResolveString(-1973053512);
        entry.SetValue(name);
        entries.Add(entry);

        HostBridge.BeginSession(StringResolver.ResolveString(-1973156528), string.Empty, ApplicationInfo.Application, DateTime.UtcNow, entries, false);
        return true;
    }

    private async Task<bool> RenameStateCore(int stateId, string newName)
    {
        string currentName = states.GetNameAt(stateId);
        // An identical name returns true without writing anything.
        if (currentName == newName)
        {
            return true;
        }

        // A change only in letter case, such as "Rock" to "ROCK", is written without the duplicate
        // check, so it is never reported as a clash with the state's own name.
        if (currentName.Equals(newName, StringComparison.InvariantCultureIgnoreCase))
        {
            states.SetNameAt(stateId, newName);
            return true;
        }

        if (states.HasName(newName))
        {
            string message = string.Format(GroupLayerResources.TerrainStateDuplicateNameMessage, newName);
            string caption = GroupLayerResources.RenameTerrainStateCaption;
            await dialogs.RenameAsync(message, caption);
            return false;
        }

        states.SetNameAt(stateId, newName);
        return true;
    }

    private async Task DeleteStateCore(int stateId)
    {
        // The ids left after removal are computed first. If none remain, the call throws before
        // the existence check, even for an id that is not present.
        List<int> remaining = states.GetItemSet().Where(id => id != stateId).ToList();
        if (remaining.Count == 0)
        {
            throw new ArgumentException(StringResolver.ResolveString(-1973156490));
        }

        if (!states.GetItems().Contains(stateId))
        {
            return;
        }

        // With no properties, `confirmed` stays true and no dialog is shown.
        List<IPropertyProvider> properties = propertyQuery.GetItemsPage(stateId).ToList();
        bool confirmed = true;
        if (properties.Any())
        {
            confirmed = await dialogs.ConfirmOverwriteAsync(
                GroupLayerResources.DeleteTerrainStateMessage,
                GroupLayerResources.DeleteTerrainStateCaption);
        }

        if (confirmed)
        {
            // Property removal, the index switch and the state removal run inside one DeferChanges
            // scope on the list.
            using (stateList.DeferChanges())
            {
                entityVisitor.Remove(properties);
                // If the state being deleted is current, the index moves to the first remaining
                // id, in item-set order, before RemoveAt.
                if (stateId == states.GetIndex())
                {
                    states.SetIndex(remaining.First());
                }

                states.RemoveAt(stateId);
            }
        }
    }
}
