using DorveTo.Core.Common.Domain.MeasurementSystem;

/// <summary>
/// Makes a new drawing (DXF) whose insertion units are the given length unit.
/// </summary>
internal interface IUnitConverter2
{
    IDrawingSurface GetLengthSetter(LengthUnit unit);
}
