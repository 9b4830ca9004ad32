using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;

/// <summary>
/// A Bitmap2 over a GDI+ bitmap.
/// </summary>
internal sealed class BitmapAdapter : Bitmap2
{
    private readonly Bitmap bitmap;

    public BitmapAdapter(Bitmap bitmap)
    {
        this.bitmap = bitmap;
    }

    public int Width => bitmap.Width;

    public int Height => bitmap.Height;

    public DorveTo.Core.Common.Toolkit.Color.Color GetPixel(int x, int y)
    {
        System.Drawing.Color pixel = bitmap.GetPixel(x, y);
        return DorveTo.Core.Common.Toolkit.Color.Color.FromArgb(pixel.A, pixel.R, pixel.G, pixel.B);
    }

    public IHandleProvider Lock(bool skipFlip)
    {
        return new BitmapLock(bitmap, skipFlip);
    }

    public void Save(string path)
    {
        bitmap.Save(path, ImageFormat.Png);
    }

    public bool Save(string path, DorveTo.Core.Common.Toolkit.Color.Color background, int quality)
    {
        try
        {
            using (var flattened = new Bitmap(bitmap.Width, bitmap.Height, PixelFormat.Format24bppRgb))
            {
                using (Graphics graphics = Graphics.FromImage(flattened))
                {
                    graphics.Clear(System.Drawing.Color.FromArgb(255, background.Red, background.Green, background.Blue));
                    graphics.DrawImage(bitmap, 0, 0, bitmap.Width, bitmap.Height);
                }

                ImageCodecInfo jpeg = ImageCodecInfo.GetImageEncoders().First(codec => codec.FormatID == ImageFormat.Jpeg.Guid);
                using (var parameters = new EncoderParameters(1))
                {
                    parameters.Param[0] = new EncoderParameter(Encoder.Quality, (long)quality);
                    flattened.Save(path, jpeg, parameters);
                }
            }

            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    public void Dispose()
    {
        bitmap.Dispose();
    }
}
