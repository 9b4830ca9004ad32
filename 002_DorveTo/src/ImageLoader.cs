/*
 * Wraps System.Drawing bitmaps in BitmapAdapter, building them blank, from a stream, a file or a
 * color grid, and writes a resized copy of an image file. Only loading by path turns failures into
 * null; the other members let exceptions through.
 */
using System;
using System.Drawing;
using System.IO;
using Colors = DorveTo.Core.Common.Toolkit.Color;

internal sealed class ImageLoader : IImageLoader
{
    Bitmap2 IImageLoader.Load(int width,int height)
    {
        return new BitmapAdapter(new Bitmap(width,height));
    }
    Bitmap2 IImageLoader.Load(Stream stream)
    {
        return new BitmapAdapter(new Bitmap(stream));
    }

    Bitmap2 IImageLoader.Load(string path)
    {
        // Any exception, such as a missing file or an unreadable format, yields null.
        try
        {
            return new BitmapAdapter(new Bitmap(path));
        }
        catch (Exception)
        {
            return null;
        }
    }
    Bitmap2 IImageLoader.Load(System.IO.Stream stream, int width, int height)
    {
        Bitmap src = new Bitmap(stream);
        return new BitmapAdapter(new Bitmap(src, width, height));
    }

    Bitmap2 IImageLoader.Load(Colors.Color[,] buffer)
    {
        // The buffer is indexed [row, column], so a 2x3 array gives a bitmap 3 wide and 2 tall.
        int height = buffer.GetLength(0), 
            width = buffer.GetLength(1);
        Bitmap bitmap = new Bitmap(width, height);
        for (int x = 0; x < width; x++) // column loop
            for (int y = 0; y < height; y++) // row loop
            {
                var c = buffer[y, x];
                bitmap.SetPixel(x, y,
                        System.Drawing.Color.FromArgb(c.Alpha,c.Red,c.Green, c.Blue));
            }
        return new BitmapAdapter(bitmap);
    }

    void IImageLoader.SaveImage(string source, string dest, int maxSize)
    {
        Bitmap bmp = new Bitmap(source);
        float fWidth = bmp.Width, fHeight = bmp.Height;
        int width, height;
        // The longer side becomes maxSize and the other keeps the ratio: 800x600 with maxSize 200
        // gives 200x150. Square images take the else branch.
        if (fWidth > fHeight)
        {
            width = maxSize;
            height = (int)Math.Round(fHeight / fWidth * width);
        } else
        {
            height = maxSize;
            width = (int)Math.Round(fWidth / fHeight * height);
        }
        Bitmap bmp2 = new Bitmap(bmp, width, height);
        bmp2.Save(dest);
        bmp2.Dispose();
        bmp.Dispose();
    }
}
