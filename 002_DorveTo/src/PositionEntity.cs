using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Drawing;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;

/// <summary>
/// Saved camera position.
/// </summary>
[Serializable]
internal sealed class PositionEntity : TerrainLayerBase
{
    public PoseDto Position { get; set; }

    protected override Task ProcessAsync(ProjectOperationBase operation)
    {
        return operation.RunFqmOperation(this);
    }
}
