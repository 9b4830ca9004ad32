using System;
using System.Threading.Tasks;

using DorveTo.Core.Common.Domain.Surface;

/// <summary>
/// Holds a terrain mesh together with its read order and modifier type.
/// </summary>
[Serializable]
internal sealed class IGeometrySource : Annotation2
{
    /// <summary>
    /// Backs ReadOrder; the property adds no checks, so any int, including negatives, is stored.
    /// </summary>
    private int _readOrder;

    /// <summary>
    /// Gets/sets terrain geometry.
    /// </summary>
    public IndexedMesh Geometry { get; set; }

    /// <summary>
    /// Gets/sets the read order.
    /// </summary>
    public int ReadOrder
    {
        get => _readOrder;
        set => _readOrder = value;
    }

    /// <summary>
    /// Gets/sets the TIN terrain modifier type.
    /// </summary>
    public TinTerrainModifierType Type { get; set; }

    /// <summary>
    /// Double dispatch: the visitor's overload for this type runs, so the visitor must handle
    /// IGeometrySource.
    /// </summary>
    protected override Task Accept(ItemVisitorBase visitor)
    {
        return visitor.VisitAsync(this);
    }
}
