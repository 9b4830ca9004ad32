using System.Linq;
using MediaColors = System.Windows.Media.Colors;
using DomainColor = DorveTo.Core.Common.Toolkit.Color.Color;

namespace DorveTo.Core.WPF.Common.Color
{
    /// <summary>
    /// The colours that the colour pickers offer for drawing, in their order (the terrain lens
    /// offers the same list).
    /// </summary>
    internal static class DrawColors
    {
        public static DomainColor[] PresetColors => new[]
        {
            MediaColors.Black, MediaColors.White, MediaColors.Gray, MediaColors.Red, MediaColors.Orange, MediaColors.Yellow,
            MediaColors.Lime, MediaColors.Aqua, MediaColors.Blue, MediaColors.Indigo, MediaColors.DeepPink,
            MediaColors.MediumVioletRed, MediaColors.Brown, MediaColors.GreenYellow, MediaColors.LightSkyBlue,
            MediaColors.Purple, MediaColors.Magenta, MediaColors.Pink, MediaColors.Chocolate, MediaColors.RosyBrown,
            MediaColors.Teal, MediaColors.Silver,
        }.Select(color => color.ToColor()).ToArray();
    }
}
