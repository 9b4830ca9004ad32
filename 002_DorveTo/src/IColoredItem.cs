/// <summary>
/// Read-only color and visibility properties, plus a highlighted query exposed as a method instead
/// of a property.
/// </summary>
interface IColoredItem {
    bool IsHighlighted();
    DorveTo.Core.Common.Toolkit.Color.Color Color {
        get;
    }
    bool IsVisible {
        get;
    }
}
