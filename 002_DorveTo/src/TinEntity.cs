using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Drawing;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;

/// <summary>
/// Saved surface: its triangulation, TIN and contour display, and its name annotation.
/// </summary>
[Serializable]
internal sealed class TinEntity : TerrainLayerBase
{
    public IndexedMesh TinGeometry { get; set; }

    public Color TinLineColor { get; set; }

    public LineThickness TinLineThickness { get; set; }

    public bool ShowTin { get; set; }

    public bool ShowContours { get; set; }

    public double ContourInterval { get; set; }

    public Color ContourLineColor { get; set; }

    public bool ShowNameAnnotation { get; set; }

    public Color? TextColor { get; set; }

    public TextSize? TextSize { get; set; }

    protected override Task ProcessAsync(ProjectOperationBase operation)
    {
        return operation.RunIkhOperation(this);
    }
}
