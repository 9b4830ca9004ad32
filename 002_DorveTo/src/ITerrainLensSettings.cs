/// <summary>
/// Terrain lens settings that can be observed, read and written. The change streams repeat every
/// stream of ITerrainLensChanges without inheriting it, and add loaded and enabled flags. The
/// synchronous getters and setters are not symmetric: some settings only have a getter and some
/// only have a setter.
/// </summary>
interface ITerrainLensSettings {
    System.IObservable<bool> IsLoadedChanges();
    System.IObservable<bool> IsEnabledChanges();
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
    /// <summary>
    /// From here on, synchronous getters return current values instead of streams.
    /// </summary>
    bool IsSmoothing();
    bool IsVisible();
    bool IsFilled();
    bool IsClipped();
    bool IsReversed();
    bool IsInterpolated();
    bool IsCapped();
    /// <summary>
    /// Minimum and maximum are nullable here, while MinimumChanges and MaximumChanges emit plain
    /// doubles.
    /// </summary>
    System.Nullable<double> GetMinimumValue();
    System.Nullable<double> GetMaximumValue();
    double GetStepSize();
    Angle GetStyle();
    DorveTo.Core.Common.Domain.TerrainLens.ElevationLensColorPalette GetElevationPalette();
    DorveTo.Core.Common.Domain.TerrainLens.SlopeSteepnessColorPalette GetSlopePalette();
    DorveTo.Core.Common.Toolkit.Color.Color GetLowColor();
    DorveTo.Core.Common.Toolkit.Color.Color GetMidColor();
    DorveTo.Core.Common.Toolkit.Color.Color GetHighColor();
    bool HasOutline();
    DorveTo.Core.Common.Toolkit.Color.Color GetOutlineColor();
    /// <summary>
    /// The shadow, slope-direction and outline flags have getters but no setters in this contract.
    /// </summary>
    bool IsShadowEnabled();
    bool IsSlopeDirectionShown();
    double GetOpacity();
    /// <summary>
    /// Setters follow. Enabled, locked, auto-range and range-locked can be set but have no getter
    /// here.
    /// </summary>
    void SetVisible(bool visible);
    void SetClipped(bool clipped);
    void SetReversed(bool reversed);
    void SetInterpolated(bool interpolated);
    void SetFilled(bool filled);
    void SetCapped(bool capped);
    void SetEnabled(bool enabled);
    void SetSmoothing(bool smoothing);
    void SetOpacity(double opacity);
    void SetStepSize(double stepSize);
    void SetLocked(bool locked);
    void SetElevationPalette(DorveTo.Core.Common.Domain.TerrainLens.ElevationLensColorPalette palette);
    void SetSlopePalette(DorveTo.Core.Common.Domain.TerrainLens.SlopeSteepnessColorPalette palette);
    /// <summary>
    /// The style is an Angle, matching GetStyle and StyleChanges.
    /// </summary>
    void SetStyle(Angle style);
    void SetAutoRange(bool autoRange);
    void SetRangeLocked(bool rangeLocked);
    /// <summary>
    /// Accepts null, matching the nullable GetMinimumValue and GetMaximumValue.
    /// </summary>
    void SetMinimumValue(System.Nullable<double> value);
    void SetMaximumValue(System.Nullable<double> value);
    void SetOutlineColor(DorveTo.Core.Common.Toolkit.Color.Color color);
    void SetLowColor(DorveTo.Core.Common.Toolkit.Color.Color color);
    void SetMidColor(DorveTo.Core.Common.Toolkit.Color.Color color);
    void SetHighColor(DorveTo.Core.Common.Toolkit.Color.Color color);
}
