using DorveTo.Core.Common.Domain.CoordinateSystem;

/// <summary>
/// The document's coordinate area as import checks see it: its coordinate system, and whether an
/// extent fits within its limits (taking the extent in when it does).
/// </summary>
internal interface ICoordinateSystemTarget
{
    void SetCoordinateSystem(CompoundCoordinateSystem coordinateSystem);

    void Reset();

    bool ContainsExtent(Envelope envelope, out bool changed);

    bool ContainsExtent(Rectangle2 rectangle, out bool changed);
}
