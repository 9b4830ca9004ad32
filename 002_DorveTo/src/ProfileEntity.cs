using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Drawing;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;

/// <summary>
/// Saved profile line with its colour and name annotation.
/// </summary>
[Serializable]
internal sealed class ProfileEntity : TerrainLayerBase
{
    public VertexContainer ProfileLine { get; set; }

    public Color LineColor { get; set; }

    public bool ShowNameAnnotation { get; set; }

    public Color? TextColor { get; set; }

    public TextSize? TextSize { get; set; }

    protected override Task ProcessAsync(ProjectOperationBase operation)
    {
        return operation.RunFjzOperation(this);
    }
}
