using DorveTo.Core.Common.Toolkit.Color;

/// <summary>
/// A line gizmo between two points of the view (FomArgs), visited like the other scene items.
/// </summary>
internal interface Dimension
{
    bool IsVisible { get; }

    Color Color { get; }

    Point22 GetPrimary();

    Point22 GetSecondary();
}
