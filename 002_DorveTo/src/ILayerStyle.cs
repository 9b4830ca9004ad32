/*
 * Extends IFlagProvider2 with highlight and visibility state and a colour.
 */
using DorveTo.Core.Common.Toolkit.Color;

internal interface ILayerStyle : IFlagProvider2
{
    bool IsHighlighted();

    bool IsVisible { get; }

    Color Color { get; }
}
