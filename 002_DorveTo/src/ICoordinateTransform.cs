/// <summary>
/// Builds an ILegendWriter for a given horizontal coordinate system.
/// </summary>
internal interface ICoordinateTransform {
    ILegendWriter Create(DorveTo.Core.Common.Domain.CoordinateSystem.HorizontalCoordinateSystem system);
}
