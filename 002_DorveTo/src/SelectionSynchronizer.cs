using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;

/// <summary>
/// Cut, copy and paste of the selected project items. Copy turns the selection into saved
/// entities (as the project file holds them) and keeps them in the collection store; cut does the
/// same and then removes what was selected; paste builds new items from the held entities on the
/// given layer, and the entities stay held for another paste.
/// </summary>
internal sealed class SelectionSynchronizer : IPageCounter
{
    private readonly IItemCollection3 _selection;
    private readonly ICollectionStore _store;
    private readonly IEntityVisitor _remover;
    private readonly IStyleWriter _styleWriter;
    private readonly IFileDialogService _fileDialogService;
    private readonly IItemFactory _itemFactory;
    private readonly ICoordinateSystemFactory2 _coordinateSystemFactory;
    private readonly IEventStreamProvider _eventStreamProvider;

    public SelectionSynchronizer(IItemCollection3 selection, ICollectionStore store, IEntityVisitor remover, IStyleWriter styleWriter,
        IFileDialogService fileDialogService, IItemFactory itemFactory, ICoordinateSystemFactory2 coordinateSystemFactory,
        IEventStreamProvider eventStreamProvider)
    {
        _selection = selection;
        _store = store;
        _remover = remover;
        _styleWriter = styleWriter;
        _fileDialogService = fileDialogService;
        _itemFactory = itemFactory;
        _coordinateSystemFactory = coordinateSystemFactory;
        _eventStreamProvider = eventStreamProvider;
    }

    public IObservable<int> PageCount()
    {
        return Observable.Defer(() => _store.ItemsStream().Select(items => items.Count).StartWith(_store.GetItems().Count));
    }

    /// <summary>
    /// Cut: whole items are removed; from a point group with only some points selected, those
    /// points are taken out of the group.
    /// </summary>
    public Task StartAsync()
    {
        var nodes = _selection.GetItems().ToList();
        if (!Copy(nodes))
            return Task.CompletedTask;

        _remover.Remove(nodes.Where(node => node.GetItems() == null).Select(node => node.SelectedItem).ToList());
        foreach (var node in nodes.Where(node => node.GetItems() != null && node.SelectedItem is IPointSymbol))
        {
            var group = (IPointSymbol)node.SelectedItem;
            var taken = new HashSet<Vector32>(SelectedPoints(node));
            _styleWriter.SetPolylinePoints(group, group.GetLayers().Where(point => !taken.Contains(point)).ToList());
        }

        return Task.CompletedTask;
    }

    public Task StopAsync()
    {
        Copy(_selection.GetItems().ToList());
        return Task.CompletedTask;
    }

    public async Task PauseAsync(int layerId)
    {
        var visitor = new FeatureLayerVisitor(_fileDialogService, _itemFactory, _coordinateSystemFactory, _eventStreamProvider,
            new Dictionary<string, string>(), layerId, null);
        foreach (var entity in _store.GetItems())
        {
            await entity.UpdateAsync(visitor);
        }
    }

    /// <summary>
    /// False, and the held entries stay, when nothing is selected.
    /// </summary>
    private bool Copy(IReadOnlyList<ITreeNode> nodes)
    {
        if (nodes.Count == 0)
            return false;

        var entities = new List<TerrainLayerBase>();
        foreach (var node in nodes)
        {
            // A node with child points holds part of a point group: only those points are copied.
            var builder = new DrawingEntityBuilder();
            builder.SetPoints(node.GetItems() == null ? null : SelectedPoints(node).ToList());
            node.SelectedItem.Accept(builder);
            entities.AddRange(builder.GetEntities());
        }

        _store.AddItems(entities);
        return true;
    }

    private static IEnumerable<Vector32> SelectedPoints(ITreeNode node)
    {
        return node.GetItems().OfType<IPlottedItem>().Select(point => point.GetGeometry());
    }
}
