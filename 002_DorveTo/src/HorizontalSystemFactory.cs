/*
 * Implements ICoordinateSystemFactory by wrapping name, horizontal system and description in a
 * ProjectInfo2.
 */
using DorveTo.Core.Common.Domain.CoordinateSystem;

internal sealed class HorizontalSystemFactory : ICoordinateSystemFactory
{
    ISettingsWriter ICoordinateSystemFactory.CreateCoordinateSystem(string name, HorizontalCoordinateSystem horizontalSystem, string description)
    {
        return new ProjectInfo2(name, horizontalSystem, description);
    }
}
