/*
 * Extension methods that recolor a Bitmap in place: every pixel whose RGB equals the source color
 * takes the target's RGB while keeping its own alpha, and the same Bitmap instance is returned.
 * The Media and domain color variants convert to System.Drawing colors through WpfColorFacade and
 * delegate to the drawing-color version.
 */
namespace DorveTo.Core.WPF.Common.Image
{
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Windows.Media;
    using DorveTo.Core.Common.Toolkit.Color;
    using DorveTo.Core.WPF.Common.Color;

    public static class ImageFacade
    {
        public static Bitmap RecolorByDrawingColor(this Bitmap image, System.Drawing.Color sourceColor, System.Drawing.Color targetColor)
        {
            // The outer loop walks rows (y) and the inner loop walks columns (x), with one
            // GetPixel call per pixel and a SetPixel call for each match.
            for (int i = 0; i < image.Height; i++)
                for (int j = 0; j < image.Width; j++)
                {
                    System.Drawing.Color original_color = image.GetPixel(j, i);
                    // The alpha of the source color is ignored; e.g. source red (255,0,0) with
                    // target blue turns a pixel with ARGB (128,255,0,0) into (128,0,0,255).
                    if (original_color.R == sourceColor.R && original_color.G == sourceColor.G && original_color.B == sourceColor.B)
                    {
                        var new_color = System.Drawing.Color.FromArgb(original_color.A, targetColor.R, targetColor.G, targetColor.B);
                        image.SetPixel(j, i, new_color);
                    }
                }

            return image;
        }

        public static Bitmap RecolorByMediaColor(this Bitmap image, System.Windows.Media.Color sourceMediaColor, System.Windows.Media.Color targetMediaColor)
        {
            var sourceColor = WpfColorFacade.ToDrawingColor(sourceMediaColor);
            var targetColor = WpfColorFacade.ToDrawingColor(targetMediaColor);

            image.RecolorByDrawingColor(sourceColor, targetColor);

            return image;
        }

        public static Bitmap RecolorByDomainColor(this Bitmap image, DorveTo.Core.Common.Toolkit.Color.Color sourceColor, DorveTo.Core.Common.Toolkit.Color.Color targetColor)
        {
            var sourceDrawingColor = WpfColorFacade.ToDrawingColor(sourceColor.ToMediaColor());
            var targetDrawingColor = WpfColorFacade.ToDrawingColor(targetColor.ToMediaColor());

            image.RecolorByDrawingColor(sourceDrawingColor, targetDrawingColor);

            return image;
        }
    }
}
