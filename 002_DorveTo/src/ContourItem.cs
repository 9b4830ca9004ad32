using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorveTo.Core.Common.Toolkit.Color;

/// <summary>
/// Contour lines saved by the first project file version.
/// </summary>
[Serializable]
internal sealed class ContourItem : Annotation2
{
    public Color LineColor { get; set; }

    public double ContourInterval { get; set; }

    public List<VertexHolder> ContourLines { get; set; }

    protected override Task Accept(ItemVisitorBase visitor) => visitor.VisitAsync(this);
}
