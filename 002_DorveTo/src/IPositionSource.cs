using System;
using System.Threading.Tasks;

[Serializable]
internal sealed class IPositionSource : TerrainLayer
{
    private PoseDto _position;

    public PoseDto Position
    {
        get { return _position; }
        set { _position = value; }
    }

    protected override Task ProcessAsync(ItemVisitorBase visitor)
    {
        // Dispatches to the visitor overload for this type.
        return visitor.VisitAsync(this);
    }
}
