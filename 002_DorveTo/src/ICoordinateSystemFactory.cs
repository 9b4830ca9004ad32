/*
 * Builds an ISettingsWriter for a named coordinate system from a horizontal system and a
 * definition string.
 */
using DorveTo.Core.Common.Domain.CoordinateSystem;

internal interface ICoordinateSystemFactory
{
    ISettingsWriter CreateCoordinateSystem(string name, HorizontalCoordinateSystem horizontalSystem, string definition);
}
