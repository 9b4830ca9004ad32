using DorveTo.Core.Common.Toolkit.Color;

/// <summary>
/// A callout drawn along a profile line, in the line's colour.
/// </summary>
internal interface IStyledLayer : IVisibleItem, IPropertyProvider, IStyleOverride
{
    /// <summary>
    /// The profile line that the callout is relative to.
    /// </summary>
    ReadOnlyFrameList GetLayerKind();

    Color GetLayerColor();

    IVisibleElement GetLayerStyle();
}
