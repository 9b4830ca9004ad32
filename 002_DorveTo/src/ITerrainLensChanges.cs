/// <summary>
/// Observable change streams for a terrain lens: boolean state flags, opacity, scale, range bounds,
/// a style given as an Angle, elevation and slope palettes, and low, mid, high and outline colors.
/// </summary>
interface ITerrainLensChanges {
    System.IObservable<bool> IsActiveChanges();
    System.IObservable<bool> IsVisibleChanges();
    System.IObservable<bool> IsSelectedChanges();
    System.IObservable<bool> IsLockedChanges();
    System.IObservable<bool> IsHighlightedChanges();
    System.IObservable<bool> IsExpandedChanges();
    System.IObservable<double> OpacityChanges();
    System.IObservable<double> ScaleChanges();
    System.IObservable<bool> IsAutoRangeChanges();
    System.IObservable<bool> IsCappedChanges();
    /// <summary>
    /// Minimum and maximum arrive here as plain doubles, not as nullable values.
    /// </summary>
    System.IObservable<double> MinimumChanges();
    System.IObservable<double> MaximumChanges();
    System.IObservable<bool> IsGridChanges();
    System.IObservable<Angle> StyleChanges();
    System.IObservable<DorveTo.Core.Common.Domain.TerrainLens.ElevationLensColorPalette> ElevationPaletteChanges();
    System.IObservable<DorveTo.Core.Common.Domain.TerrainLens.SlopeSteepnessColorPalette> SlopePaletteChanges();
    System.IObservable<DorveTo.Core.Common.Toolkit.Color.Color> LowColorChanges();
    System.IObservable<DorveTo.Core.Common.Toolkit.Color.Color> MidColorChanges();
    System.IObservable<DorveTo.Core.Common.Toolkit.Color.Color> HighColorChanges();
    System.IObservable<DorveTo.Core.Common.Toolkit.Color.Color> OutlineColorChanges();
}
