using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Drawing;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;

/// <summary>
/// Saved cut/fill map: its colour ramp, reference state and surface, volumes and annotations.
/// </summary>
[Serializable]
internal sealed class CutFillEntity : TerrainLayerBase
{
    public int ReadOrder { get; set; }

    public float Transparency { get; set; }

    public Color MinCutColor { get; set; }

    public Color MaxCutColor { get; set; }

    public double MinCutDifference { get; set; }

    public double MaxCutDifference { get; set; }

    public Color MinFillColor { get; set; }

    public Color MaxFillColor { get; set; }

    public double MinFillDifference { get; set; }

    public double MaxFillDifference { get; set; }

    public int? ReferenceStateId { get; set; }

    public List<CutFillRecord> Volumes { get; set; }

    public bool ShowNameAnnotation { get; set; }

    public bool ShowVolumeAnnotation { get; set; }

    public bool ShowSpotHeightAnnotations { get; set; }

    public double SpotHeightSpacing { get; set; }

    public PathGraph ClipPolygon { get; set; }

    public IndexedMesh ReferenceTin { get; set; }

    public Color? TextColor { get; set; }

    public TextSize? TextSize { get; set; }

    protected override Task ProcessAsync(ProjectOperationBase operation)
    {
        return operation.RunGmrOperation(this);
    }
}
