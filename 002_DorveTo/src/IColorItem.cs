/// <summary>
/// Read-only view of an item as a color plus a visibility flag, both exposed as properties.
/// </summary>
interface IColorItem {
    DorveTo.Core.Common.Toolkit.Color.Color Color {
        get;
    }
    bool IsVisible {
        get;
    }
}
