/*
 * Shared survey display colors. The two translucent entries are both magenta at half opacity,
 * built once as static fields.
 */
using DorveTo.Core.Common.Facade;
using DorveTo.Core.Common.Toolkit.Color;

internal static class SurveyColors
{
    public static readonly Color Accepted = Colors.Green;
    public static readonly Color Default = Colors.White;
    public static readonly Color Active = Colors.Magenta;
    public static readonly Color ActiveTranslucent = ColorFacade.GetCopyWithOpacity(Colors.Magenta, 0.5);
    public static readonly Color SelectionTranslucent = ColorFacade.GetCopyWithOpacity(Colors.Magenta, 0.5);
}
