using System;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;

/// <summary>
/// Saved terrain lens settings of a project. Lengths and elevations are in meters, whatever the
/// display unit; the palettes are stored as their enum values.
/// </summary>
[Serializable]
internal sealed class LensSettings
{
    public double ContourIntervalInMeters { get; set; }

    public double GraticuleIntervalInMeters { get; set; }

    public int ElevationLensColorPalette { get; set; }

    public bool IsContourLensActive { get; set; }

    public bool IsElevationLensActive { get; set; }

    public bool IsSlopeDirectionLensActive { get; set; }

    public bool IsSlopeSteepnessLensActive { get; set; }

    public bool IsTransparentLensActive { get; set; }

    public bool IsGraticuleLensActive { get; set; }

    public double? MinimumElevationInMeters { get; set; }

    public double? MaximumElevationInMeters { get; set; }

    public bool AutoUpdateElevationLensMinimum { get; set; }

    public bool AutoUpdateElevationLensMaximum { get; set; }

    public int SlopeSteepnessColorPalette { get; set; }

    public double SlopeThresholdDegrees { get; set; }

    public Color SlopeDirectionArrowColor { get; set; }

    public Color MajorContourColor { get; set; }

    public Color MinorContourColor { get; set; }

    public Color GraticuleColor { get; set; }

    public bool UseDynamicContourInterval { get; set; }
}
