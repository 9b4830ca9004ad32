/*
 * Keeps terrain lens settings for the ITerrainLensSettings interface. Some settings are stored in
 * private fields, and most are written through to the injected IGraticuleStyle. Each setter
 * updates that state, pushes the value into its subject so the matching Changes observable can
 * emit it, and then calls Flush on the injected IFlushable. UpdateElevationRange recomputes the
 * elevation color range when the paged source reports new counts, or when a range flag or manual
 * bound changes. It scans the current elevation items, then pushes fresh color stops and the
 * effective minimum and maximum. Slope color bands are rebuilt whenever the slope palette or
 * threshold angle changes.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using DorveTo.Core.Common.Domain.TerrainLens;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;
using Colors = DorveTo.Core.Common.Toolkit.Color.Colors;

#endregion

internal sealed partial class TerrainLensViewModel : ITerrainLensSettings
{
    #region fields

    /// <summary>
    /// Receives most setting changes, and the getters for the visibility flags and colors read
    /// their values back from it rather than from fields here.
    /// </summary>
    private readonly IGraticuleStyle _graticuleStyle;
    private readonly IItemListProvider _itemListProvider;
    private readonly ICoordinateSystemFactory2 _coordinateSystemFactory;
    private readonly IDocumentModel _documentModel;
    /// <summary>
    /// Every public setter calls Flush last, and UpdateElevationRange also calls it in some
    /// branches.
    /// </summary>
    private readonly IFlushable _flushable;

    /// <summary>
    /// Manual range bounds. If a bound is null while its auto flag is off, the next
    /// UpdateElevationRange fills it from the scanned data, and it then keeps that value.
    /// </summary>
    private double? _minimumValue;
    private double? _maximumValue;
    /// <summary>
    /// The range last passed to the color stop helper, also emitted through OpacityChanges and
    /// ScaleChanges.
    /// </summary>
    private double _effectiveMinimum;
    private double _effectiveMaximum;
    /// <summary>
    /// Kept apart from the style's opacity so the value survives while SetEnabled(true) makes
    /// GetEffectiveOpacity return -1, and SetEnabled(false) can reapply it.
    /// </summary>
    private double _opacity;
    private double _scaleFactor;
    private bool _hasOutline;
    private ElevationLensColorPalette _elevationPalette;
    private SlopeSteepnessColorPalette _slopePalette;
    private Angle _slopeThreshold;

    /// <summary>
    /// Plain subjects keep no last value. Observables built on them without StartWith emit nothing
    /// until the next setter call, and StartWith gives each subscriber a fixed first value rather
    /// than the current state.
    /// </summary>
    private readonly ISubject<bool> _visibleChanged = new Subject<bool>();
    private readonly ISubject<bool> _reversedChanged = new Subject<bool>();
    private readonly ISubject<bool> _interpolatedChanged = new Subject<bool>();
    private readonly ISubject<bool> _filledChanged = new Subject<bool>();
    private readonly ISubject<bool> _cappedChanged = new Subject<bool>();
    private readonly ISubject<bool> _lockedChanged = new Subject<bool>();
    private readonly ISubject<bool> _smoothingChanged = new Subject<bool>();
    private readonly ISubject<bool> _clippedChanged = new Subject<bool>();
    private readonly ISubject<double> _minimumRangeChanged = new Subject<double>();
    private readonly ISubject<double> _maximumRangeChanged = new Subject<double>();
    private readonly ISubject<double> _scaleFactorChanged = new Subject<double>();
    private readonly ISubject<bool> _autoMinimumChanged = new Subject<bool>();
    private readonly ISubject<bool> _autoMaximumChanged = new Subject<bool>();
    private readonly ISubject<double> _opacityChanged = new Subject<double>();
    private readonly ISubject<bool> _hasOutlineChanged = new Subject<bool>();
    private readonly ISubject<Angle> _styleChanged = new Subject<Angle>();
    private readonly ISubject<ElevationLensColorPalette> _elevationPaletteChanged = new Subject<ElevationLensColorPalette>();
    private readonly ISubject<SlopeSteepnessColorPalette> _slopePaletteChanged = new Subject<SlopeSteepnessColorPalette>();
    private readonly ISubject<Color> _outlineColorChanged = new Subject<Color>();
    private readonly ISubject<Color> _lowColorChanged = new Subject<Color>();
    private readonly ISubject<Color> _midColorChanged = new Subject<Color>();
    private readonly ISubject<Color> _highColorChanged = new Subject<Color>();

    /// <summary>
    /// Both flags start true, so range updates triggered by the constructor's subscription use
    /// scanned data until a caller turns them off.
    /// </summary>
    private bool _isAutoMinimum = true;
    private bool _isAutoMaximum = true;

    #endregion

    #region constructors

    public TerrainLensViewModel(IGraticuleStyle graticuleStyle, IItemListProvider itemListProvider, ICoordinateSystemFactory2 coordinateSystemFactory,
        IPagedSource pagedSource, IDocumentModel documentModel, IFlushable flushable)
    {
        _graticuleStyle = graticuleStyle;
        _itemListProvider = itemListProvider;
        _coordinateSystemFactory = coordinateSystemFactory;
        _documentModel = documentModel;
        _flushable = flushable;
        // Each count emission from the paged source recomputes the elevation range, which also
        // resends the color stops and both range events.
        pagedSource.ObserveCounts().Subscribe(x => UpdateElevationRange());
    }

    #endregion

    #region change notifications

    IObservable<bool> ITerrainLensSettings.IsLoadedChanges()
    {
        // Emits the values passed to SetVisible. Each subscriber first gets true, and
        // DistinctUntilChanged then drops a SetVisible(true) that immediately follows it.
        return _visibleChanged.StartWith(true).DistinctUntilChanged();
    }

    IObservable<bool> ITerrainLensSettings.IsEnabledChanges()
    {
        // Emits the values passed to SetReversed, starting with false.
        return _reversedChanged.StartWith(false).DistinctUntilChanged();
    }

    IObservable<bool> ITerrainLensSettings.IsActiveChanges()
    {
        // Emits the values passed to SetInterpolated, starting with false.
        return _interpolatedChanged.StartWith(false).DistinctUntilChanged();
    }

    IObservable<bool> ITerrainLensSettings.IsVisibleChanges()
    {
        // Emits the values passed to SetFilled, starting with false.
        return _filledChanged.StartWith(false).DistinctUntilChanged();
    }

    IObservable<bool> ITerrainLensSettings.IsSelectedChanges()
    {
        // Emits the values passed to SetCapped, starting with false.
        return _cappedChanged.StartWith(false).DistinctUntilChanged();
    }

    IObservable<bool> ITerrainLensSettings.IsLockedChanges()
    {
        // Emits the values passed to SetLocked, starting with false.
        return _lockedChanged.StartWith(false).DistinctUntilChanged();
    }

    IObservable<bool> ITerrainLensSettings.IsHighlightedChanges()
    {
        // Emits the values passed to SetSmoothing, starting with false.
        return _smoothingChanged.StartWith(false).DistinctUntilChanged();
    }

    IObservable<bool> ITerrainLensSettings.IsExpandedChanges()
    {
        // Emits the values passed to SetClipped, starting with false.
        return _clippedChanged.StartWith(false).DistinctUntilChanged();
    }

    IObservable<double> ITerrainLensSettings.OpacityChanges()
    {
        // Emits the effective minimum sent by UpdateElevationRange. There is no start value, so a
        // subscriber sees nothing until the next range update.
        return _minimumRangeChanged.DistinctUntilChanged();
    }

    IObservable<double> ITerrainLensSettings.ScaleChanges()
    {
        // Emits the effective maximum sent by UpdateElevationRange.
        return _maximumRangeChanged.DistinctUntilChanged();
    }

    IObservable<double> ITerrainLensSettings.MaximumChanges()
    {
        // Emits the values passed to SetStepSize.
        return _scaleFactorChanged.DistinctUntilChanged();
    }

    IObservable<bool> ITerrainLensSettings.IsAutoRangeChanges()
    {
        // Emits the values passed to SetAutoRange.
        return _autoMinimumChanged.DistinctUntilChanged();
    }

    IObservable<bool> ITerrainLensSettings.IsCappedChanges()
    {
        // Emits the values passed to SetRangeLocked.
        return _autoMaximumChanged.DistinctUntilChanged();
    }

    IObservable<double> ITerrainLensSettings.MinimumChanges()
    {
        // Emits the raw value passed to SetOpacity, not the effective opacity handed to the style.
        return _opacityChanged.DistinctUntilChanged();
    }

    IObservable<bool> ITerrainLensSettings.IsGridChanges()
    {
        // Emits the values passed to SetEnabled.
        return _hasOutlineChanged.DistinctUntilChanged();
    }

    IObservable<Angle> ITerrainLensSettings.StyleChanges()
    {
        // Emits the angles passed to SetStyle.
        return _styleChanged.DistinctUntilChanged();
    }

    IObservable<ElevationLensColorPalette> ITerrainLensSettings.ElevationPaletteChanges()
    {
        return _elevationPaletteChanged.DistinctUntilChanged();
    }

    IObservable<SlopeSteepnessColorPalette> ITerrainLensSettings.SlopePaletteChanges()
    {
        return _slopePaletteChanged.DistinctUntilChanged();
    }

    IObservable<Color> ITerrainLensSettings.LowColorChanges()
    {
        // Emits the values passed to SetOutlineColor, starting with black for each subscriber.
        return _outlineColorChanged.StartWith(Colors.Black).DistinctUntilChanged();
    }

    IObservable<Color> ITerrainLensSettings.MidColorChanges()
    {
        // Emits the values passed to SetLowColor, starting with black.
        return _lowColorChanged.StartWith(Colors.Black).DistinctUntilChanged();
    }

    IObservable<Color> ITerrainLensSettings.HighColorChanges()
    {
        // Emits the values passed to SetMidColor, starting with black.
        return _midColorChanged.StartWith(Colors.Black).DistinctUntilChanged();
    }

    IObservable<Color> ITerrainLensSettings.OutlineColorChanges()
    {
        // Emits the values passed to SetHighColor, starting with black.
        return _highColorChanged.StartWith(Colors.Black).DistinctUntilChanged();
    }

    #endregion

    #region getters

    bool ITerrainLensSettings.IsSmoothing()
    {
        // Reads the axis flag that SetInterpolated writes.
        return _graticuleStyle.IsAxisVisible();
    }

    bool ITerrainLensSettings.IsVisible()
    {
        // Reads the grid flag that SetVisible writes.
        return _graticuleStyle.IsGridVisible();
    }

    bool ITerrainLensSettings.IsFilled()
    {
        // Reads the legend flag that SetFilled writes.
        return _graticuleStyle.IsLegendVisible();
    }

    bool ITerrainLensSettings.IsClipped()
    {
        // Reads the snap flag that SetLocked writes.
        return _graticuleStyle.IsSnapEnabled();
    }

    bool ITerrainLensSettings.IsReversed()
    {
        // Reads the outline flag that SetSmoothing writes.
        return _graticuleStyle.IsOutlineVisible();
    }

    bool ITerrainLensSettings.IsShadowEnabled()
    {
        // Reads the shadow flag that SetClipped writes.
        return _graticuleStyle.IsShadowEnabled();
    }

    /// <summary>
    /// Reads the flag that SetCapped writes.
    /// </summary>
    bool ITerrainLensSettings.IsSlopeDirectionShown()
    {
        return _graticuleStyle.IsTickVisible();
    }

    bool ITerrainLensSettings.IsInterpolated()
    {
        // Written by SetAutoRange.
        return _isAutoMinimum;
    }

    bool ITerrainLensSettings.IsCapped()
    {
        // Written by SetRangeLocked.
        return _isAutoMaximum;
    }

    double? ITerrainLensSettings.GetMinimumValue()
    {
        // After an update with auto minimum off, a null set earlier may already have been replaced
        // by the scanned minimum.
        return _minimumValue;
    }

    double? ITerrainLensSettings.GetMaximumValue()
    {
        return _maximumValue;
    }

    double ITerrainLensSettings.GetStepSize()
    {
        // Returns the value stored by SetOpacity, which SetEnabled leaves unchanged.
        return _opacity;
    }

    double ITerrainLensSettings.GetOpacity()
    {
        // Returns the value stored by SetStepSize.
        return _scaleFactor;
    }

    Angle ITerrainLensSettings.GetStyle()
    {
        // Returns the threshold angle stored by SetStyle.
        return _slopeThreshold;
    }

    ElevationLensColorPalette ITerrainLensSettings.GetElevationPalette()
    {
        return _elevationPalette;
    }

    SlopeSteepnessColorPalette ITerrainLensSettings.GetSlopePalette()
    {
        return _slopePalette;
    }

    Color ITerrainLensSettings.GetLowColor()
    {
        // Reads the background color that SetOutlineColor writes.
        return _graticuleStyle.GetBackgroundColor();
    }

    Color ITerrainLensSettings.GetMidColor()
    {
        // Reads the primary color that SetLowColor writes.
        return _graticuleStyle.GetPrimaryColor();
    }

    Color ITerrainLensSettings.GetHighColor()
    {
        // Reads the secondary color that SetMidColor writes.
        return _graticuleStyle.GetSecondaryColor();
    }

    Color ITerrainLensSettings.GetOutlineColor()
    {
        return _graticuleStyle.GraticuleColor;
    }

    bool ITerrainLensSettings.HasOutline()
    {
        // Written by SetEnabled.
        return _hasOutline;
    }

    #endregion

    #region setters

    void ITerrainLensSettings.SetVisible(bool value)
    {
        // The style is updated before the event, so a subscriber that calls the matching getter
        // already sees the new value.
        _graticuleStyle.SetGridVisible(value);
        _visibleChanged.OnNext(value);
        // Flush runs last, after both the style and the subscribers have the new value.
        _flushable.Flush();
    }

    void ITerrainLensSettings.SetReversed(bool value)
    {
        _graticuleStyle.SetLabelVisible(value);
        _reversedChanged.OnNext(value);
        _flushable.Flush();
    }

    void ITerrainLensSettings.SetInterpolated(bool value)
    {
        _graticuleStyle.SetAxisVisible(value);
        _interpolatedChanged.OnNext(value);
        _flushable.Flush();
    }

    void ITerrainLensSettings.SetFilled(bool value)
    {
        _graticuleStyle.SetLegendVisible(value);
        _filledChanged.OnNext(value);
        _flushable.Flush();
    }

    void ITerrainLensSettings.SetCapped(bool value)
    {
        _graticuleStyle.SetTickVisible(value);
        _cappedChanged.OnNext(value);
        _flushable.Flush();
    }

    void ITerrainLensSettings.SetLocked(bool value)
    {
        if (value)
        {
            // Only turning the flag on triggers a recompute. It runs before the snap flag is set,
            // so the range events arrive ahead of the lock event.
            UpdateElevationRange();
        }
        _graticuleStyle.SetSnapEnabled(value);
        _lockedChanged.OnNext(value);
        _flushable.Flush();
    }

    void ITerrainLensSettings.SetSmoothing(bool value)
    {
        if (value)
        {
            // As in SetLocked, turning this on sends the range events before the outline flag
            // changes and its event fires.
            UpdateElevationRange();
        }
        _graticuleStyle.SetOutlineVisible(value);
        _smoothingChanged.OnNext(value);
        _flushable.Flush();
    }

    void ITerrainLensSettings.SetClipped(bool value)
    {
        _graticuleStyle.SetShadowEnabled(value);
        _clippedChanged.OnNext(value);
        _flushable.Flush();
    }

    void ITerrainLensSettings.SetOpacity(double value)
    {
        _opacity = value;
        // Applies GetEffectiveOpacity, not the raw value. With _hasOutline true, SetOpacity(0.5)
        // stores 0.5 and sends -1 to the style, while the event still carries 0.5.
        _graticuleStyle.SetOpacity(GetEffectiveOpacity());
        _opacityChanged.OnNext(value);
        _flushable.Flush();
    }

    void ITerrainLensSettings.SetEnabled(bool value)
    {
        _hasOutline = value;
        // Re-derives the style opacity from the stored _opacity, so switching back to false
        // restores the last SetOpacity value.
        _graticuleStyle.SetOpacity(GetEffectiveOpacity());
        _hasOutlineChanged.OnNext(value);
        _flushable.Flush();
    }

    void ITerrainLensSettings.SetStepSize(double value)
    {
        _scaleFactor = value;
        _graticuleStyle.SetScaleFactor(value);
        _scaleFactorChanged.OnNext(value);
        _flushable.Flush();
    }

    void ITerrainLensSettings.SetElevationPalette(ElevationLensColorPalette value)
    {
        _elevationPalette = value;
        // The stops combine the new palette with the current effective range, without rescanning
        // the sources.
        var colorStops = GetElevationColorStops();
        _graticuleStyle.SetColorStops(colorStops);
        _elevationPaletteChanged.OnNext(value);
        _flushable.Flush();
    }

    void ITerrainLensSettings.SetSlopePalette(SlopeSteepnessColorPalette value)
    {
        _slopePalette = value;
        // The bands combine the new palette with the current threshold. A palette value outside
        // the two handled cases throws in GetSlopeColorBands after the field is assigned, so no
        // event or flush follows.
        var colorBands = GetSlopeColorBands();
        _graticuleStyle.SetColorBands(colorBands);
        _slopePaletteChanged.OnNext(value);
        _flushable.Flush();
    }

    void ITerrainLensSettings.SetStyle(Angle value)
    {
        _slopeThreshold = value;
        // Only the Discrete palette reads the threshold; for Continuous the same five bands are
        // rebuilt.
        var colorBands = GetSlopeColorBands();
        _graticuleStyle.SetColorBands(colorBands);
        _styleChanged.OnNext(value);
        _flushable.Flush();
    }

    void ITerrainLensSettings.SetAutoRange(bool value)
    {
        _isAutoMinimum = value;
        // The recompute runs before the flag event, so range events come first.
        UpdateElevationRange();
        _autoMinimumChanged.OnNext(value);
        _flushable.Flush();
    }

    void ITerrainLensSettings.SetRangeLocked(bool value)
    {
        _isAutoMaximum = value;
        UpdateElevationRange();
        _autoMaximumChanged.OnNext(value);
        _flushable.Flush();
    }

    void ITerrainLensSettings.SetMinimumValue(double? value)
    {
        _minimumValue = value;
        // If the bound is null with auto minimum off, it is refilled from scanned data during this
        // call. No event of its own fires, only the two range events.
        UpdateElevationRange();
        _flushable.Flush();
    }

    void ITerrainLensSettings.SetMaximumValue(double? value)
    {
        _maximumValue = value;
        UpdateElevationRange();
        _flushable.Flush();
    }

    void ITerrainLensSettings.SetOutlineColor(Color value)
    {
        // The outline color is stored as the style's background color and read back by
        // GetLowColor.
        _graticuleStyle.SetBackgroundColor(value);
        _outlineColorChanged.OnNext(value);
        _flushable.Flush();
    }

    void ITerrainLensSettings.SetLowColor(Color value)
    {
        _graticuleStyle.SetPrimaryColor(value);
        _lowColorChanged.OnNext(value);
        _flushable.Flush();
    }

    void ITerrainLensSettings.SetMidColor(Color value)
    {
        _graticuleStyle.SetSecondaryColor(value);
        _midColorChanged.OnNext(value);
        _flushable.Flush();
    }

    void ITerrainLensSettings.SetHighColor(Color value)
    {
        _graticuleStyle.SetHighlightColor(value);
        _highColorChanged.OnNext(value);
        _flushable.Flush();
    }

    #endregion

    #region private methods

    private double GetEffectiveOpacity()
    {
        // While _hasOutline is true, the style gets -1 whatever opacity was stored.
        if (_hasOutline)
        {
            return -1d;
        }
        return _opacity;
    }

    private IReadOnlyList<Tuple<Color, Angle>> GetSlopeColorBands()
    {
        switch (_slopePalette)
        {
            // Five fixed stops at 0°, 17°, 31°, 45° and 90°, independent of _slopeThreshold.
            case SlopeSteepnessColorPalette.Continuous:
                return new List<Tuple<Color, Angle>>
                {
                    new Tuple<Color, Angle>(Colors.Cyan, Angle.FromDegrees(0d)),
                    new Tuple<Color, Angle>(Colors.Blue, Angle.FromDegrees(17d)),
                    new Tuple<Color, Angle>(Colors.Green, Angle.FromDegrees(31d)),
                    new Tuple<Color, Angle>(Colors.Yellow, Angle.FromDegrees(45d)),
                    new Tuple<Color, Angle>(Colors.Red, Angle.FromDegrees(90d))
                };
            case SlopeSteepnessColorPalette.Discrete:
                // Four entries: a zero-component color from 0° to the threshold, then red from the
                // threshold to 90°. With a 30° threshold the angles are 0°, 30°, 30° and 90°, and
                // the shared angle is where the color switches.
                return new List<Tuple<Color, Angle>>
                {
                    new Tuple<Color, Angle>(Color.FromArgb(0, 0, 0, 0), Angle.FromDegrees(0d)),
                    new Tuple<Color, Angle>(Color.FromArgb(0, 0, 0, 0), _slopeThreshold),
                    new Tuple<Color, Angle>(Colors.Red, _slopeThreshold),
                    new Tuple<Color, Angle>(Colors.Red, Angle.FromDegrees(90d))
                };
            default:
                // Any other palette value throws here.
                throw new ArgumentOutOfRangeException(StringResolver.ResolveString(-1973093160), _slopePalette, null);
        }
    }

    /// <summary>
    /// The items that carry elevations (terrain sources and elevation grids) of the current group.
    /// </summary>
    private IEnumerable<IAttachable2> GetElevationSources()
    {
        // Both item types are requested with null, and terrain sources are cast to IAttachable2 so
        // the two lists form one sequence.
        return _itemListProvider.GetItemsOrDefault<ITerrainSource>(null).Cast<IAttachable2>()
            .Concat(_itemListProvider.GetItemsOrDefault<IScalableItem>(null));
    }

    private void UpdateElevationRange()
    {
        var minimum = 0d;
        var maximum = 0d;
        // The scan runs whenever a bound may come from data. It is skipped only when both auto
        // flags are off and both manual bounds are set, which is exactly the case where the zero
        // defaults above are never read.
        if (_isAutoMinimum || _isAutoMaximum || !_minimumValue.HasValue || !_maximumValue.HasValue)
        {
            var sources = GetElevationSources();
            // The document's horizontal coordinate system, or null when the document has none.
            var accumulator = new RangeAccumulator(_coordinateSystemFactory, _documentModel.GetCoordinateSystem()?.HorizontalCs);
            // Starting at the extremes lets the first reported value replace them.
            minimum = double.MaxValue;
            maximum = double.MinValue;
            var foundMinimum = false;
            var foundMaximum = false;
            foreach (var source in sources)
            {
                // The same accumulator is attached to each source in turn, and its lowest and
                // highest values are read after each attach.
                source.Attach(accumulator);
                var lowest = accumulator.GetAzimuth();
                if (lowest.HasValue && lowest.Value < minimum)
                {
                    // The stored minimum is the lowest value. The next comparison is made against
                    // this value, so a later source lowers it only if it goes below the stored
                    // value.
                    minimum = lowest.Value;
                    foundMinimum = true;
                }
                var highest = accumulator.GetElevation();
                // For example, sources reporting highs of 300 and then 450 give a maximum of 450;
                // lows of 120 and then 80 give a minimum of 80.
                if (highest.HasValue && highest.Value > maximum)
                {
                    maximum = highest.Value;
                    foundMaximum = true;
                }
            }
            // If no source reported a value, fall back to 0 rather than leaving MaxValue or
            // MinValue.
            if (!foundMinimum)
            {
                minimum = 0d;
            }
            if (!foundMaximum)
            {
                maximum = 0d;
            }
        }

        if (_isAutoMinimum)
        {
            _effectiveMinimum = minimum;
        }
        else
        {
            // A null manual minimum takes the scanned value and is flushed, so later updates keep
            // it fixed even when the data changes.
            if (!_minimumValue.HasValue)
            {
                _minimumValue = minimum;
                _flushable.Flush();
            }
            _effectiveMinimum = _minimumValue.Value;
        }

        if (_isAutoMaximum)
        {
            _effectiveMaximum = maximum;
            // Flushes on every update while auto maximum is on.
            _flushable.Flush();
        }
        else
        {
            if (!_maximumValue.HasValue)
            {
                // Filled from the scan like the minimum, but without a flush in this branch.
                _maximumValue = maximum;
            }
            _effectiveMaximum = _maximumValue.Value;
        }

        // There is no ordering check: a manual minimum of 500 with a scanned maximum of 450
        // reaches the helper unchanged.
        var colorStops = GetElevationColorStops();
        _graticuleStyle.SetColorStops(colorStops);
        // Both values are always sent, minimum first, even when unchanged; the Changes observables
        // drop the repeats.
        _minimumRangeChanged.OnNext(_effectiveMinimum);
        _maximumRangeChanged.OnNext(_effectiveMaximum);
    }

    private IReadOnlyList<Tuple<Color, double>> GetElevationColorStops()
    {
        // Uses the current palette and effective range, and passes true as the last argument.
        return ColorPaletteHelper.GetHeightMapColorsAndMinimums(_elevationPalette, _effectiveMinimum, _effectiveMaximum, true);
    }

    #endregion
}
