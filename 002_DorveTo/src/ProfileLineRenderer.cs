/*
 * Provides a color map for the profile line view. It asks the main view to render a pair of
 * bitmaps, converts each one to a Color grid indexed [row, column], and joins them side by side
 * into a single grid. The main view service is created through the injected factory on first use
 * and reused after that. If either bitmap is missing, the result is null.
 */
#nullable enable
using System;
using System.Threading.Tasks;
using PostSharp.Patterns.Threading;
using DorveTo.Vs.WPF.View.Ribbon;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;
using Colors = DorveTo.Core.Common.Toolkit.Color.Colors;

/// <summary>
/// プロファイルラインのプロットと凡例を画像データに変換します。
/// </summary>
internal sealed class ProfileLineRenderer : IColorMapProvider
{
    private readonly Func<IMainViewComponentService> mainViewFactory;

    /// <summary>
    /// Stays null until MapView is first read.
    /// </summary>
    private IMainViewComponentService? mainView;

    public ProfileLineRenderer(Func<IMainViewComponentService> mainViewFactory)
    {
        this.mainViewFactory = mainViewFactory;
    }

    /// <summary>
    /// Calls the factory on first access and caches the result, so the service is not resolved when
    /// this object is constructed.
    /// </summary>
    private IMainViewComponentService MapView => mainView ??= mainViewFactory();

    /// <summary>
    /// PostSharp's Dispatched attribute runs this body on the object's dispatcher thread, where the
    /// WPF view can be accessed. The work itself is synchronous, so the result is wrapped with
    /// Task.FromResult.
    /// </summary>
    [Dispatched]
    Task<Color[,]?> IColorMapProvider.GetColorMapAsync(bool shifts)
    {
        var (bm, bl) = MapView.GetProfileLineView().RenderPlotAndLegendToBitmap(shifts);

        // If either image could not be rendered, the whole map is null rather than a partial
        // image.
        if (bm is null || bl is null) return Task.FromResult<Color[,]?>(null);

        var dr = Convert(bm);
        var lg = Convert(bl);

        // The first image of the pair goes on the left and the second to its right.
        return Task.FromResult<Color[,]?>(CombineDrawingImages(dr, lg));
    }

    /// <summary>
    /// マップとプロットを組み合わせます。
    /// </summary>
    /// <param name="mapImage">マップ</param>
    /// <param name="plotImage">プロット</param>
    /// <returns></returns>
    private static Color[,] CombineDrawingImages(Color[,] mapImage, Color[,] plotImage)
    {
        // 元画像の幅と高さを取得
        var mapHeight = mapImage.GetLength(0);
        var mapWidth = mapImage.GetLength(1);
        var plotHeight = plotImage.GetLength(0);
        var plotWidth = plotImage.GetLength(1);

        // 新しい画像のサイズを決定
        var newHeight = Math.Max(mapHeight, plotHeight + 20);
        // The images sit side by side with no gap, so the widths simply add.
        var newWidth = mapWidth + plotWidth;

        // 新しい2次元配列を作成
        var combinedImage = new Color[newHeight, newWidth];
        // White remains wherever neither image writes: the 20 rows above the right image and any
        // rows below the shorter image.
        var background = Colors.White;

        // 新しい画像をすべて白に初期化
        for (var y = 0; y < newHeight; y++)
            for (var x = 0; x < newWidth; x++)
                combinedImage[y, x] = background;

        // mapImageを新しい配列の左上に配置
        for (var y = 0; y < mapHeight; y++)
            for (var x = 0; x < mapWidth; x++)
                combinedImage[y, x] = mapImage[y, x];

        // plotImageを指定位置にオフセットして配置
        for (var y = 0; y < plotHeight; y++)
            for (var x = 0; x < plotWidth; x++)
                combinedImage[y + 20, mapWidth + x] = plotImage[y, x];

        return combinedImage;
    }

    /// <summary>
    /// BitmapをColor型の2次元配列に変換
    /// </summary>
    /// <param name="bitmap">変換するBitmap</param>
    /// <returns>Color型の2次元配列</returns>
    private static Color[,] Convert(System.Drawing.Bitmap bitmap)
    {
        // Results are stored as [y, x], with the row first, which matches CombineDrawingImages
        // treating GetLength(0) as the height.
        var height = bitmap.Height; // Bitmapの高さ
        var width = bitmap.Width;   // Bitmapの幅

        var colors = new Color[height, width]; // Color型の配列を作成

        // BitmapのピクセルをColor型に変換
        for (var x = 0; x < width; x++)
        {
            // Columns form the outer loop, but every pixel is written exactly once, so the order
            // does not change the result.
            for (var y = 0; y < height; y++)
            {
                // Bitmapから色を取得
                var pixelColor = bitmap.GetPixel(x, y);

                // Colorクラスに透明度を含めて変換
                colors[y, x] = Color.FromArgb(pixelColor.A, pixelColor.R, pixelColor.G, pixelColor.B);
            }
        }

        return colors;
    }
}
