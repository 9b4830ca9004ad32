using DorveTo.Core.Common.Toolkit.Color;

/// <summary>
/// A polygon drawn on the map: its vertices, line style, visibility and selection.
/// </summary>
internal interface IPolygonShape
{
    ItemList GetVertices();

    Color Color { get; }

    float LineWidth { get; }

    bool IsVisible { get; }

    bool IsSelected { get; }
}
