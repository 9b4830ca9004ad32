/*
 * Flattens bitmaps onto a solid background colour and writes them to disk. JPEG files get an
 * explicit quality setting, and save failures come back as false.
 */
using System.Drawing;
using System.Drawing.Imaging;

internal static class ImageUtilities
{
    public static Bitmap CreateOpaqueCopy(Bitmap img, Color color)
    {
        var sz = img.Size;
        // The 24bpp RGB format has no alpha channel, so transparent areas end up as the cleared
        // colour.
        var bmp = new Bitmap(sz.Width, sz.Height, PixelFormat.Format24bppRgb);
        var gr = Graphics.FromImage(bmp);
        gr.Clear(color);
        // SourceOver blends the image's alpha over the cleared background instead of copying it.
        gr.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
        gr.DrawImage(img, 0, 0);
        return bmp;
    }

    public static bool SaveImage(Bitmap img, string fileName, int quality)
    {
        try
        {
            // The lowercase comparison also sends .JPG here, but a .jpeg name takes the plain Save
            // path.
            if (fileName.ToLowerInvariant().EndsWith(".jpg"))
            {
                var jpgEncoder = GetEncoder(ImageFormat.Jpeg);
                var myEncoder = Encoder.Quality;
                var myEncoderParameters = new EncoderParameters(1);
                var myEncoderParameter = new EncoderParameter(myEncoder, (long)quality);
                myEncoderParameters.Param[0] = myEncoderParameter;
                img.Save(fileName, jpgEncoder, myEncoderParameters);
            }
            else
                img.Save(fileName);
        }
        catch (System.Exception)
        {
            // Any exception while saving is reported as false rather than thrown.
            return false;
        }
        return true;
    }

    private static ImageCodecInfo GetEncoder(ImageFormat format)
    {
        var encoders = ImageCodecInfo.GetImageEncoders();
        foreach (var codec in encoders)
        {
            if (codec.FormatID == format.Guid)
            {
                return codec;
            }
        }

        // Null when no installed encoder's FormatID matches the format's Guid.
        return null;
    }
}
