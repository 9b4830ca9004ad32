using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

/// <summary>
/// The tools tab's "select within" (ToolsViewModel.FlushSelectionTools, offered while the selection
/// holds only boundaries): the selection becomes the visible items inside the selected boundaries.
/// </summary>
internal sealed class FlushCoordinator : IFlushable3
{
    private readonly IItemCollection3 selection;
    private readonly IDataProvider items;

    public FlushCoordinator(IItemCollection3 selection, IDataProvider items)
    {
        this.selection = selection;
        this.items = items;
    }

    Task IFlushable3.FlushAsync()
    {
        var inside = new List<ITreeNode>();
        foreach (IStrokeStyleProvider boundary in selection.GetBaseItems().OfType<IStrokeStyleProvider>().ToList())
            inside.AddRange(items.GetSelectableIn(boundary.GetStrokeStyle().ToPolygon()));

        selection.Clear();
        selection.AddItems(inside.ToArray());
        return Task.CompletedTask;
    }
}
