using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Drawing;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;

/// <summary>
/// Saved elevation raster (DEM): its file, draw order, clip polygon and Z offset.
/// </summary>
[Serializable]
internal sealed class ClipItem : TerrainLayerBase
{
    public int ReadOrder { get; set; }

    public string FileFullName { get; set; }

    public PathGraph ClipPolygon { get; set; }

    public double OffsetZ { get; set; }

    protected override Task ProcessAsync(ProjectOperationBase operation)
    {
        return operation.RunHrjOperation(this);
    }
}
