/// <summary>
/// One-way setter that hands a horizontal coordinate system to its implementer and returns nothing.
/// </summary>
interface ICoordinateSystemSink {
    void SetCoordinateSystem2(DorveTo.Core.Common.Domain.CoordinateSystem.HorizontalCoordinateSystem coordinateSystem);
}
