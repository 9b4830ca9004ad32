/// <summary>
/// Visibility and color as read-only properties, on top of IFlagProvider2.
/// </summary>
interface IVisibleColorItem : IFlagProvider2 {
    bool IsVisible {
        get;
    }
    DorveTo.Core.Common.Toolkit.Color.Color Color {
        get;
    }
}
