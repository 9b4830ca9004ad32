using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Drawing;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;

/// <summary>
/// Saved stockpile: its material, volumes, reference state and surface, and annotations.
/// </summary>
[Serializable]
internal sealed class VolumeEntity : TerrainLayerBase
{
    public int? MaterialId { get; set; }

    public List<CutFillRecord> Volumes { get; set; }

    public bool ShowNameAnnotation { get; set; }

    public bool ShowVolumeAnnotation { get; set; }

    public IndexedMesh ReferenceTin { get; set; }

    public PathGraph ClipPolygon { get; set; }

    public int? ReferenceStateId { get; set; }

    public Color? TextColor { get; set; }

    public TextSize? TextSize { get; set; }

    protected override Task ProcessAsync(ProjectOperationBase operation)
    {
        return operation.RunLzyOperation(this);
    }
}
