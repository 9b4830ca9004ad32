/*
 * Provides asynchronous setters for terrain lens display. Visibility toggles cover grid, contours,
 * overlay, shading, slope, water, boundary and legend. Numeric values cover contour interval,
 * scale, opacity and brightness. Further setters cover smooth shading, inverted lighting, two
 * palettes, and low, mid, high and no-data colors. ResetLensSettings covers all of these in one
 * call.
 */
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.TerrainLens;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;

internal interface ILensSettings
{
    Task SetShowGrid(bool show);
    Task SetShowContours(bool show);
    Task SetShowOverlay(bool show);
    Task SetShowShading(bool show);
    Task SetShowSlope(bool show);
    Task SetShowWater(bool show);
    Task SetShowBoundary(bool show);
    Task SetContourInterval(double interval);
    Task SetSmoothShading(bool smooth);
    Task SetScale(double scale);
    Task SetOpacity(double opacity);
    Task SetBrightness(double brightness);
    Task SetInvertLighting(bool invert);
    Task SetShowLegend(bool show);
    Task SetElevationPalette(ElevationLensColorPalette palette);
    /// <summary>
    /// The slope palette is set together with a maximum value, while the elevation palette stands
    /// alone.
    /// </summary>
    Task SetSlopePalette(SlopeSteepnessColorPalette palette, double maximum);
    Task SetLowColor(Color color);
    Task SetMidColor(Color color);
    Task SetHighColor(Color color);
    Task SetNoDataColor(Color color);
    Task ResetLensSettings();
}
