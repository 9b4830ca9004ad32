using System.Threading.Tasks;

/// <summary>
/// Sets the material and the reference terrain state of the selected stockpiles.
/// </summary>
internal interface StockpileFeatureService
{
    Task SetStockpileMaterial(int materialId);

    Task SetReferenceTerrainStateIdOnSelectedStockpileItems(int referenceStateId);
}
