using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Drawing;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;

/// <summary>
/// Saved orthophoto: its file, draw order, transparency, no-data colour and clip polygon.
/// </summary>
[Serializable]
internal sealed class RasterLayerSettings : TerrainLayerBase
{
    public int ReadOrder { get; set; }

    public string FileFullName { get; set; }

    public float Transparency { get; set; }

    public Color NoDataColor { get; set; }

    public byte NoDataTolerance { get; set; }

    public PathGraph ClipPolygon { get; set; }

    protected override Task ProcessAsync(ProjectOperationBase operation)
    {
        return operation.RunFsyOperation(this);
    }
}
