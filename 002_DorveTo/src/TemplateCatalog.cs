/*
 * Turns the item repository into two observable streams. The first is a list of id/name pairs
 * sorted by name with a blank entry on top. The second is the id of the selected item. Both start
 * with an empty value so subscribers get something at once. Rename and delete go straight to the
 * repository. Guid.Empty, used for both the blank entry and "nothing selected", is ignored.
 * Deleting can first ask the user to confirm through the dialog service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using JetBrains.Annotations;
using DorveTo.Core.Resources.L10N.Common;

[UsedImplicitly]
internal sealed class TemplateCatalog : IProjectService
{
    private readonly IFileDialogService _fileDialogService;
    private readonly IItemRepository _itemRepository;
    private readonly IObservable<IReadOnlyList<Tuple<Guid, string>>> _namesOfPredefinedPositionTables;
    private readonly IObservable<Guid> _currentPredefinedPositionTableId;

    public TemplateCatalog(IFileDialogService fileDialogService, IItemRepository itemRepository)
    {
        _fileDialogService = fileDialogService;
        _itemRepository = itemRepository;
        // The initial empty list does not contain the blank entry. That entry appears only once
        // the repository emits.
        _namesOfPredefinedPositionTables = _itemRepository.ItemsStream()
                                            .Select(FormatCore)
                                            .StartWith(new List<Tuple<Guid, string>>());

        // A null selection maps to Guid.Empty, the same id the blank list entry carries.
        _currentPredefinedPositionTableId = _itemRepository.SelectedItemStream()
                                                           .Select(x => x == null ? Guid.Empty : x.GetId())
                                                           .StartWith(Guid.Empty);
    }

    public IObservable<IReadOnlyList<Tuple<Guid, string>>> ProjectNamesStream()
    {
        return _namesOfPredefinedPositionTables;
    }

    public IObservable<Guid> ActiveProjectChanges()
    {
        return _currentPredefinedPositionTableId;
    }

    /// <summary>
    /// The rename runs synchronously, and an already completed task is returned.
    /// </summary>
    public Task RenameProject(Guid id, string name)
    {
        if (id != Guid.Empty)
            _itemRepository.Rename(id, name);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Deletes the item with this id. When confirm is set and the user declines, nothing is
    /// removed.
    /// </summary>
    public async Task SetProjectFlag(Guid id, bool confirm)
    {
        if (id != Guid.Empty)
        {
            var proceed = true;
            if (confirm)
            {
                proceed = await _fileDialogService.ConfirmOverwriteAsync(
                    MessageResources.RemoveTemplate_WarningMessage,
                    MessageResources.RemoveTemplate_WarningCaption);
            }

            if (proceed)
                _itemRepository.Delete(id);
        }
    }

    /// <summary>
    /// Every repository emission rebuilds the whole list.
    /// </summary>
    private IReadOnlyList<Tuple<Guid, string>> FormatCore(IDictionary<Guid, SurveyProfile> dictionary)
    {
        var result = new List<Tuple<Guid, string>>();
        foreach (var item in dictionary)
        {
            result.Add(new Tuple<Guid, string>(item.Key, item.Value.Name));
        }

        //make the result collection to be sorted.
        result.Sort((a, b) => string.Compare(a.Item2, b.Item2, StringComparison.OrdinalIgnoreCase));
        // The blank entry is inserted after sorting so it stays first whatever the names are.
        result.Insert(0, new Tuple<Guid, string>(Guid.Empty, $"-- {StringResources.Blank} --"));
        return result;
    }
}
