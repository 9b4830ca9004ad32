/*
 * Maps drawing style enums to fixed float sizes through four switch lookups. Each lookup sends any
 * value not listed to the same result as its Normal case.
 */
using DorveTo.Core.Common.Domain.Drawing;

internal static class DrawingScales
{
    /// <summary>
    /// Text sizes rise in steps of 0.005, from 0.015 for VerySmall to 0.035 for VeryLarge.
    /// </summary>
    public static float GetSize(TextSize size)
    {
        switch (size)
        {
            case TextSize.VerySmall:
                return 0.015f;
            case TextSize.Small:
                return 0.02f;
            case TextSize.Normal:
                return 0.025f;
            case TextSize.Large:
                return 0.03f;
            case TextSize.VeryLarge:
                return 0.035f;
            default:
                return 0.025f;
        }
    }

    /// <summary>
    /// Point symbol sizes do not rise evenly: they go from 0.006 to 0.012, then 0.02, 0.03 and
    /// 0.04.
    /// </summary>
    public static float GetSize(PointSymbolSize size)
    {
        switch (size)
        {
            case PointSymbolSize.VerySmall:
                return 0.006f;
            case PointSymbolSize.Small:
                return 0.012f;
            case PointSymbolSize.Normal:
                return 0.02f;
            case PointSymbolSize.Large:
                return 0.03f;
            case PointSymbolSize.VeryLarge:
                return 0.04f;
            default:
                return 0.02f;
        }
    }

    public static float GetSize(LineThickness thickness)
    {
        switch (thickness)
        {
            case LineThickness.Fine:
                return 0.002f;
            case LineThickness.Normal:
                return 0.004f;
            case LineThickness.Thick:
                return 0.006f;
            case LineThickness.ExtraThick:
                return 0.008f;
            default:
                return 0.004f;
        }
    }

    /// <summary>
    /// The offset is a share of the matching GetSize thickness, and that share grows with
    /// thickness. For example, Fine gives 0.0015 against 0.002, which is 0.75, while ExtraThick
    /// gives 0.0075 against 0.008, about 0.94.
    /// </summary>
    public static float GetLineOffset(LineThickness thickness)
    {
        switch (thickness)
        {
            case LineThickness.Fine:
                return 0.0015f;
            case LineThickness.Normal:
                return 0.003f;
            case LineThickness.Thick:
                return 0.005f;
            case LineThickness.ExtraThick:
                return 0.0075f;
            default:
                return 0.003f;
        }
    }
}
