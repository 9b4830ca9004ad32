using System;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Surface;

/// <summary>
/// TIN terrain modifier saved by the first project file version.
/// </summary>
[Serializable]
internal sealed class IGeometrySource : Annotation2
{
    public IndexedMesh Geometry { get; set; }

    public int ReadOrder { get; set; }

    public TinTerrainModifierType Type { get; set; }

    protected override Task Accept(ItemVisitorBase visitor) => visitor.VisitAsync(this);
}
