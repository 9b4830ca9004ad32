/*
 * Serializable line thicknesses, each tagged with a pixel width and a display text; the widths
 * double at each step: 0.5, 1, 2, then 4.
 */
namespace DorveTo.Core.Common.Domain.Drawing
{
    using System;
    using System.ComponentModel;

    [Serializable]
    enum LineThickness
    {
        [ThicknessInPixels(0.5), Description("Fine")]
        Fine,
        [ThicknessInPixels(1.0), Description("Normal")]
        Normal,
        [ThicknessInPixels(2.0), Description("Thick")]
        Thick,
        [ThicknessInPixels(4.0), Description("Extra Thick")]
        ExtraThick,
    }
}
