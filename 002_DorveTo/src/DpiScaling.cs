using System;
using System.Windows.Media;

/// <summary>
/// Provides the screen scaling of the current display.
/// </summary>
public static class DpiScaling
{
    /// <summary>
    /// Gets the display scale in percent.
    /// </summary>
    /// <returns>The scale in percent.</returns>
    public static int GetScalePercent()
    {
        // Rounds to whole percent, e.g. 144 dpi gives 1.5 and returns 150.
        return Convert.ToInt32(GetDpiScale() * 100d);
    }

    /// <summary>
    /// Gets the display scale relative to 96 dpi.
    /// </summary>
    /// <returns>The display scale.</returns>
    public static double GetDpiScale()
    {
        double dpi;
        try
        {
            dpi = CursorLocator.GetDpi().Item1;
        }
        catch
        {
            // If the dpi cannot be read, the scale is 0 rather than an exception, so callers must
            // tolerate a zero scale.
            dpi = 0d;
        }

        return dpi / 96d;
    }

    /// <summary>
    /// Gets the pixels per device independent pixel of the visual.
    /// </summary>
    /// <param name="visual">The visual.</param>
    /// <returns>The pixels per dip.</returns>
    public static double GetVisualDpi(Visual visual)
    {
        return VisualTreeHelper.GetDpi(visual).PixelsPerDip;
    }
}
