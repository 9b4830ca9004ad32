/*
 * COM-visible enums for the ribbon library: colour gallery modes, context menu resize directions,
 * popup dismissal rules, control sizes and group box states, all numbered implicitly from 0.
 */
namespace Fluent
{
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    public enum ColorGalleryMode
    {
        HighlightColors,
        StandardColors,
        ThemeColors
    }

    [ComVisible(true)]
    public enum ContextMenuResizeMode
    {
        None,
        Vertical,
        Both
    }

    [ComVisible(true)]
    public enum DismissPopupMode
    {
        Always,
        MouseNotOver
    }

    [ComVisible(true)]
    public enum RibbonControlSize
    {
        Large,
        Middle,
        Small,
        Custom
    }

    /// <summary>
    /// Shares Large, Middle and Small with RibbonControlSize, with the same numbers 0 to 2, and
    /// adds Collapsed and QuickAccess.
    /// </summary>
    [ComVisible(true)]
    public enum RibbonGroupBoxState
    {
        Large,
        Middle,
        Small,
        Collapsed,
        QuickAccess
    }
}
