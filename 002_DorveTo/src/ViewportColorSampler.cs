/*
 * Renders a lazily created 3D viewport into an offscreen bitmap and turns its pixels into a
 * row-major color grid. The viewport comes from the factory on first use and is reused afterwards;
 * the bitmap's bytes are copied out and read four at a time in blue, green, red, alpha order.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

using PostSharp.Patterns.Threading;

using DorveTo.Core.Common.Toolkit.Color;
using DorveTo.Core.WPF.View.View.Viewport3D;

internal sealed class
ViewportColorSampler : IColorMatrixProvider
{
  private readonly Func<Viewport3D>
  viewport3DFactory;

  private Viewport3D
  viewport3DInstance;

  public
  ViewportColorSampler(
    Func<Viewport3D> viewport3DFactory)
  {
    this.viewport3DFactory =
    viewport3DFactory;
  }

  private
  Viewport3D
  viewport3D()
  {
    return
    viewport3DInstance ??= viewport3DFactory();
  }

  /// <summary>
  /// The Dispatched aspect moves the call to a dispatcher thread, which WPF rendering needs; the
  /// work itself is synchronous and comes back as a completed task.
  /// </summary>
  [Dispatched]
  Task<Color[,]>
  IColorMatrixProvider.GetColorMatrixAsync()
  {
    return
    getPixelDataCore();
  }

  private
  Task<Color[,]>
  getPixelDataCore()
  {
    // Size is the viewport's actual size truncated to whole units; at 96 DPI one unit maps to one
    // pixel.
    var
    renderTargetBitmap =
    new RenderTargetBitmap(
      (int)viewport3D().ActualWidth,
      (int)viewport3D().ActualHeight,
      96,
      96,
      System.Windows.Media.PixelFormats.Pbgra32);

    renderTargetBitmap.Render(viewport3D());

    return Task.FromResult(
      getPixelData(renderTargetBitmap));
  }

  private static
  Color[,]
  getPixelData(BitmapSource bitmapSource)
  {
    return createColorArray(
      pixelData(bitmapSource),
      width: bitmapSource.PixelWidth,
      height: bitmapSource.PixelHeight);
  }

  private static
  byte[]
  pixelData(BitmapSource bitmapSource)
  {
    var
    format =
    bitmapSource.Format;

    // Rows are taken as unpadded: for Pbgra32 at width 200 the stride is 200 × 4 = 800 bytes.
    var
    strideWidth =
    bitmapSource.PixelWidth * (format.BitsPerPixel / 8);

    var
    stride =
    strideWidth;

    var
    pixelDatas =
    new byte[bitmapSource.PixelHeight * stride];

    bitmapSource.CopyPixels(
      pixelDatas,
      stride,
      0);

    return
    pixelDatas;
  }

  private static
  Color[,]
  createColorArray(
    byte[] pixelData,
    int width,
    int height)
  {
    var
    result =
    new Color[height, width];

    var
    dataIndex =
    0;

    for (
      var
      y =
      0;

      y < height;

      ++y)
    {
      for (
        var
        x =
        0;

        x < width;

        ++x)
      {
        var
        b =
        pixelData[dataIndex++];

        var
        g =
        pixelData[dataIndex++];

        var
        r =
        pixelData[dataIndex++];

        ++dataIndex; // skip alpha

        var
        color =
        Color.FromRgb(
          r,
          g,
          b);

        // Pixel (x, y) comes from the bytes starting at 4 × (y × width + x), and premultiplied
        // channel values are kept as they are.
        result[
          y,
          x] =
        color;
      }
    }

    return
    result;
  }
}
