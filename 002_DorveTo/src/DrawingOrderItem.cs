using System;
using System.Threading.Tasks;

/// <summary>
/// An annotation that holds a path geometry with its read order and offset.
/// </summary>
[Serializable]
internal sealed class DrawingOrderItem : Annotation2
{
    private PathGraph geometry;
    private int readOrder;
    private double offset;

    public PathGraph Geometry
    {
        get { return geometry; }
        set { geometry = value; }
    }

    public int ReadOrder
    {
        get { return readOrder; }
        set { readOrder = value; }
    }

    public double Offset
    {
        get { return offset; }
        set { offset = value; }
    }

    /// <summary>
    /// Double dispatch: the visitor receives this concrete type, not the Annotation2 base type.
    /// </summary>
    protected override Task Accept(ItemVisitorBase visitor)
    {
        return visitor.VisitAsync(this);
    }
}
