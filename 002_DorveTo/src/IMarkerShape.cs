using Color = DorveTo.Core.Common.Toolkit.Color.Color;

/// <summary>
/// A placed marker of the scene (ShapeRenderer), visited like the other scene items.
/// </summary>
internal interface IMarkerShape
{
    bool IsVisible { get; }

    Color? Color { get; }
}
