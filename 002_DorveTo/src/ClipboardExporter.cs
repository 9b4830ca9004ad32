/*
 * Copies either a colour matrix, as an RGB bitmap, or a text string to the Windows clipboard
 * through the IColorMatrixSink interface. Both handlers carry PostSharp's Dispatched attribute,
 * and any exception raised while building the image or setting the clipboard is passed to
 * ExceptionReporter instead of reaching the caller.
 */
using System;
using System.Linq;
using System.Windows.Media.Imaging;
using PostSharp.Patterns.Threading;
using DorveTo.Core.Common.Toolkit.Color;

internal sealed class ClipboardExporter : IColorMatrixSink
{
    [Dispatched]
    void IColorMatrixSink.SetColorMatrix(Color[,] pixels)
    {
        try
        {
            var dataObject = new System.Windows.DataObject();
            var imageToDisplay = ClipboardExporter.GetImage(pixels);
            dataObject.SetImage(imageToDisplay);
            System.Windows.Clipboard.SetDataObject(dataObject);
        }
        catch (Exception caughtException)
        {
            var suspectError = false;
            ExceptionReporter.LogException(caughtException, suspectError);
        }
    }

    [Dispatched]
    void IColorMatrixSink.SetColorMatrixPath(string text)
    {
        try
        {
            System.Windows.Clipboard.SetDataObject(text);
        }
        catch (Exception caughtException)
        {
            var suspectError = false;
            ExceptionReporter.LogException(caughtException, suspectError);
        }
    }

    /// <summary>
    /// Dimension 0 of the matrix is read as rows (height) and dimension 1 as columns (width), and
    /// Cast enumerates a rectangular array row by row, which matches the bitmap's scanline order.
    /// </summary>
    private static BitmapSource GetImage(Color[,] image)
    {
        var rows = image.GetLength(0);
        var columns = image.GetLength(1);
        var flattenedImage = image.Cast<Color>().ToArray();
        // Each pixel becomes three bytes in red, green, blue order to match Rgb24, so a 2 by 3
        // matrix yields 6 colours and 18 bytes.
        var bytes = flattenedImage.SelectMany(color => new[] { color.Red, color.Green, color.Blue, }).ToArray();
        var bitmap = new WriteableBitmap(columns, rows, 96, 96,
            System.Windows.Media.PixelFormats.Rgb24, null);
        bitmap.WritePixels(new System.Windows.Int32Rect(0, 0, columns, rows), bytes,
            columns * (bitmap.Format.BitsPerPixel / 8), 0);
        return bitmap;
    }
}
