using System;
using System.Threading.Tasks;

/// <summary>
/// Base for a terrain layer that is updated by a project operation.
/// </summary>
[Serializable]
internal abstract class TerrainLayerBase
{
    public string Descriptor { get; set; }

    public int? Number { get; set; }

    public int LayerId { get; set; }

    public int TerrainStateId { get; set; }

    public bool IsVisible { get; set; }

    /// <summary>
    /// Derived layers do the actual update work; UpdateAsync awaits it, so its exceptions reach the
    /// caller of UpdateAsync.
    /// </summary>
    protected abstract Task ProcessAsync(ProjectOperationBase operation);

    /// <summary>
    /// Updates the layer using the given operation.
    /// </summary>
    public async Task UpdateAsync(ProjectOperationBase operation)
    {
        await ProcessAsync(operation);
    }
}
