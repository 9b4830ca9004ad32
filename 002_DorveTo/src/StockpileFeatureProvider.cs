using System.Linq;
using System.Threading.Tasks;

/// <summary>
/// Applies the stockpile settings to the stockpiles in the selection, each change one undo step.
/// </summary>
internal sealed class StockpileFeatureProvider : StockpileFeatureService
{
    private readonly IObservableList _observableList;
    private readonly IStyleWriter _styleWriter;
    private readonly IItemCollection3 _selection;

    public StockpileFeatureProvider(IObservableList observableList, IStyleWriter styleWriter, IItemCollection3 selection)
    {
        _observableList = observableList;
        _styleWriter = styleWriter;
        _selection = selection;
    }

    Task StockpileFeatureService.SetStockpileMaterial(int materialId)
    {
        using (_observableList.DeferChanges())
        {
            foreach (var stockpile in _selection.GetBaseItems().OfType<LayerNode>().ToList())
            {
                // The style writer's annotation size stores the stockpile material.
                _styleWriter.SetAnnotationSize(stockpile, materialId);
            }
        }

        return Task.CompletedTask;
    }

    Task StockpileFeatureService.SetReferenceTerrainStateIdOnSelectedStockpileItems(int referenceStateId)
    {
        using (_observableList.DeferChanges())
        {
            foreach (var stockpile in _selection.GetBaseItems().OfType<LayerNode>().ToList())
            {
                // The style writer's layer index stores the reference state.
                _styleWriter.SetLayerIndex(stockpile, referenceStateId);
            }
        }

        return Task.CompletedTask;
    }
}
