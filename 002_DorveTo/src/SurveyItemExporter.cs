/*
 * Runs as an asynchronous initializer that uses the project title as a TIN description. It builds
 * a survey profile from that title, the names of the selected list entries and the current
 * material palette values. If a profile is created, its session is marked active. All the work is
 * done synchronously, and a completed task is returned.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

internal sealed class SurveyItemExporter : IAsyncInitializer3
{
    private readonly IListSelection _listSelection;

    private readonly IMaterialPalette _materialPalette;

    private readonly IProjectStorageState _storageState;

    private readonly IItemRepository _itemRepository;

    private readonly ISessionService2 _sessionService;

    public SurveyItemExporter(IListSelection listSelection, IMaterialPalette materialPalette, IProjectStorageState storageState, IItemRepository itemRepository, ISessionService2 sessionService)
    {
        this._listSelection = listSelection;
        this._materialPalette = materialPalette;
        this._storageState = storageState;
        this._itemRepository = itemRepository;
        this._sessionService = sessionService;
    }

    Task IAsyncInitializer3.InitializeAsync()
    {
        return this.CreateAndActivate();
    }

    /// <summary>
    /// A null or empty description yields null, so CreateAndActivate creates and activates nothing.
    /// </summary>
    private SurveyProfile CreateProfile(string tinDescription)
    {
        if (string.IsNullOrEmpty(tinDescription))
        {
            return null;
        }
        var idArray = this._listSelection.GetSelectedIndices();
        var items = new List<string>();
        foreach (int id in idArray)
        {
            // An index of -1 stands for no selection in this list, so it is skipped rather than
            // passed to GetNameAt.
            if (id == -1)
            {
                continue;
            }
            items.Add(this._listSelection.GetNameAt(id));
        }
        var color = this._materialPalette.GetColor();
        var name = this._materialPalette.GetName();
        // The palette's selected state is passed on as the flag for creating disconnected
        // segments.
        var shouldCreateDisconnectedSegments = this._materialPalette.IsSelected();
        var materials = this._materialPalette.GetMaterials();
        return this._itemRepository.CreateItem(
            tinDescription,
            items,
            color,
            name,
            shouldCreateDisconnectedSegments,
            materials);
    }

    private Task CreateAndActivate()
    {
        var tin = this.CreateProfile(this._storageState.GetTitle());

        // Only a non-null profile is activated, which covers the empty-title case from
        // CreateProfile.
        if (tin != null)
        {
            this._sessionService.SetSessionActive(tin.GetId(), true);
        }

        return Task.CompletedTask;
    }
}
