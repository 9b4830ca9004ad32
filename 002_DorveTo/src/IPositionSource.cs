using System;
using System.Threading.Tasks;

/// <summary>
/// Camera position saved by the first project file version.
/// </summary>
[Serializable]
internal sealed class IPositionSource : Annotation2
{
    public PoseDto Position { get; set; }

    protected override Task Accept(ItemVisitorBase visitor) => visitor.VisitAsync(this);
}
