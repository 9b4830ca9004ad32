/*
 * Connects a terrain lens settings object to two interfaces. Change streams flow out of the
 * settings to subscribers, and setter calls flow in through ILensSettings. The four length-valued
 * streams (opacity, scale, minimum and maximum) are wrapped once in the constructor with a
 * LengthToDisplay projection, while every other stream is passed through unchanged. Setters
 * convert length inputs with LengthToCore before storing them, write flags, palettes and colors
 * directly, and return an already completed task. Construction and reset both apply defaults
 * through the same routine, so they leave those settings in the same state.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using PostSharp.Patterns.Model;
using PostSharp.Patterns.Threading;
using DorveTo.Core.Common.Domain.TerrainLens;
using DorveTo.Core.Common.Toolkit.Color;

internal sealed partial class TerrainLensViewModel2 : ILensSettings, ITerrainLensChanges
{
    /// <summary>
    /// Used in both directions: display units are converted to core units through LengthToCore on
    /// the way into the settings and back through LengthToDisplay on the way out.
    /// </summary>
    private readonly IUnitSettings2 _UnitSettings;
    private readonly IStyleWriter _StyleWriter;
    private readonly ITerrainLensSettings _TerrainLensSettings;
    private readonly ICollectionQuery _CollectionQuery;
    /// <summary>
    /// Built once in the constructor and returned as the same instance on every request. Each
    /// subscription to a Select projection subscribes to the underlying settings stream and
    /// converts every emitted value to display units.
    /// </summary>
    private IObservable<double> _Opacity;
    private IObservable<double> _Scale;
    private IObservable<double> _Minimum;
    private IObservable<double> _Maximum;

    public TerrainLensViewModel2( IUnitSettings2 unitSettings, IStyleWriter styleWriter,
        ITerrainLensSettings terrainLensSettings, ICollectionQuery collectionQuery )
    {
        _UnitSettings = unitSettings;
        _StyleWriter = styleWriter;
        _TerrainLensSettings = terrainLensSettings;
        _CollectionQuery = collectionQuery;
        _Opacity = Observable.Select( _TerrainLensSettings.OpacityChanges(),
            value => _UnitSettings.LengthToDisplay( value ) );
        // Passes the helper as a method group instead of a lambda; it performs the same conversion
        // as the three neighbouring projections.
        _Scale = Observable.Select( _TerrainLensSettings.ScaleChanges(), LengthToDisplay );
        _Minimum = Observable.Select( _TerrainLensSettings.MinimumChanges(),
            value => _UnitSettings.LengthToDisplay( value ) );
        _Maximum = Observable.Select( _TerrainLensSettings.MaximumChanges(),
            value => _UnitSettings.LengthToDisplay( value ) );
        // Must run after _TerrainLensSettings is assigned, because it writes to it; moving it
        // earlier would dereference a null field.
        ConfigureDefaults();
    }

    #region Observable properties

    [Safe]
    IObservable<bool> ITerrainLensChanges.IsActiveChanges()
    {
        // Flag, angle, palette and color streams come straight from the settings with no
        // conversion; only the four length streams are projected.
        return _TerrainLensSettings.IsActiveChanges();
    }

    [Safe]
    IObservable<bool> ITerrainLensChanges.IsVisibleChanges()
    {
        return _TerrainLensSettings.IsVisibleChanges();
    }

    [Safe]
    IObservable<bool> ITerrainLensChanges.IsSelectedChanges()
    {
        return _TerrainLensSettings.IsSelectedChanges();
    }

    [Safe]
    IObservable<bool> ITerrainLensChanges.IsLockedChanges()
    {
        return _TerrainLensSettings.IsLockedChanges();
    }

    [Safe]
    IObservable<bool> ITerrainLensChanges.IsHighlightedChanges()
    {
        return _TerrainLensSettings.IsHighlightedChanges();
    }

    [Safe]
    IObservable<bool> ITerrainLensChanges.IsExpandedChanges()
    {
        return _TerrainLensSettings.IsExpandedChanges();
    }

    [Safe]
    IObservable<double> ITerrainLensChanges.OpacityChanges()
    {
        // Returns the projection built in the constructor, so values arrive in display units
        // rather than the core units the settings hold.
        return _Opacity;
    }

    [Safe]
    IObservable<double> ITerrainLensChanges.ScaleChanges()
    {
        return _Scale;
    }

    [Safe]
    IObservable<double> ITerrainLensChanges.MaximumChanges()
    {
        return _Maximum;
    }

    [Safe]
    IObservable<bool> ITerrainLensChanges.IsAutoRangeChanges()
    {
        return _TerrainLensSettings.IsAutoRangeChanges();
    }

    [Safe]
    IObservable<bool> ITerrainLensChanges.IsCappedChanges()
    {
        return _TerrainLensSettings.IsCappedChanges();
    }

    [Safe]
    IObservable<double> ITerrainLensChanges.MinimumChanges()
    {
        return _Minimum;
    }

    [Safe]
    IObservable<bool> ITerrainLensChanges.IsGridChanges()
    {
        return _TerrainLensSettings.IsGridChanges();
    }

    [Safe]
    IObservable<Angle> ITerrainLensChanges.StyleChanges()
    {
        return _TerrainLensSettings.StyleChanges();
    }

    [Safe]
    IObservable<ElevationLensColorPalette> ITerrainLensChanges.ElevationPaletteChanges()
    {
        return _TerrainLensSettings.ElevationPaletteChanges();
    }

    [Safe]
    IObservable<SlopeSteepnessColorPalette> ITerrainLensChanges.SlopePaletteChanges()
    {
        return _TerrainLensSettings.SlopePaletteChanges();
    }

    [Safe]
    IObservable<Color> ITerrainLensChanges.LowColorChanges()
    {
        return _TerrainLensSettings.LowColorChanges();
    }

    [Safe]
    IObservable<Color> ITerrainLensChanges.MidColorChanges()
    {
        return _TerrainLensSettings.MidColorChanges();
    }

    [Safe]
    IObservable<Color> ITerrainLensChanges.HighColorChanges()
    {
        return _TerrainLensSettings.HighColorChanges();
    }

    [Safe]
    IObservable<Color> ITerrainLensChanges.OutlineColorChanges()
    {
        return _TerrainLensSettings.OutlineColorChanges();
    }

    #endregion Observable properties

    #region Observer methods

    [Writable, Safe]
    Task ILensSettings.SetShowGrid( bool value )
    {
        // Each of the seven show setters follows this pattern: resolve a name from a numeric key,
        // create a logger for this call, write an entry carrying that name, and only then change
        // the setting. Because the write comes first, an exception from logging leaves the setting
        // unchanged.
        string name = StringResolver.ResolveString( -1973156679 );
        ILogger logger = ResourceLoader.CreateReader();
        logger.Write( ResourceLoader.GetResourceStream(), ",9e;E-ROj#", new object[] { name } );
        // The flag is stored through SetVisible; each show setter in this block maps to a
        // differently named settings call, so read the mapping here rather than inferring it from
        // the method name.
        _TerrainLensSettings.SetVisible( value );
        return Task.CompletedTask;
    }

    [Writable, Safe]
    Task ILensSettings.SetShowContours( bool value )
    {
        string name = StringResolver.ResolveString( -1973156770 );
        ILogger logger = ResourceLoader.CreateReader();
        logger.Write( ResourceLoader.GetResourceStream(), ",9e;E-ROj#", new object[] { name } );
        _TerrainLensSettings.SetInterpolated( value );
        return Task.CompletedTask;
    }

    [Writable, Safe]
    Task ILensSettings.SetShowOverlay( bool value )
    {
        string name = StringResolver.ResolveString( -1973156751 );
        ILogger logger = ResourceLoader.CreateReader();
        logger.Write( ResourceLoader.GetResourceStream(), ",9e;E-ROj#", new object[] { name } );
        _TerrainLensSettings.SetFilled( value );
        return Task.CompletedTask;
    }

    [Writable, Safe]
    Task ILensSettings.SetShowShading( bool value )
    {
        string name = StringResolver.ResolveString( -1973156843 );
        ILogger logger = ResourceLoader.CreateReader();
        logger.Write( ResourceLoader.GetResourceStream(), ",9e;E-ROj#", new object[] { name } );
        _TerrainLensSettings.SetCapped( value );
        return Task.CompletedTask;
    }

    [Writable, Safe]
    Task ILensSettings.SetShowSlope( bool value )
    {
        string name = StringResolver.ResolveString( -1973156813 );
        ILogger logger = ResourceLoader.CreateReader();
        logger.Write( ResourceLoader.GetResourceStream(), ",9e;E-ROj#", new object[] { name } );
        _TerrainLensSettings.SetLocked( value );
        return Task.CompletedTask;
    }

    [Writable, Safe]
    Task ILensSettings.SetShowWater( bool value )
    {
        string name = StringResolver.ResolveString( -1973156396 );
        ILogger logger = ResourceLoader.CreateReader();
        logger.Write( ResourceLoader.GetResourceStream(), ",9e;E-ROj#", new object[] { name } );
        _TerrainLensSettings.SetSmoothing( value );
        return Task.CompletedTask;
    }

    [Writable, Safe]
    Task ILensSettings.SetShowBoundary( bool value )
    {
        string name = StringResolver.ResolveString( -1973156362 );
        ILogger logger = ResourceLoader.CreateReader();
        logger.Write( ResourceLoader.GetResourceStream(), ",9e;E-ROj#", new object[] { name } );
        _TerrainLensSettings.SetClipped( value );
        return Task.CompletedTask;
    }

    [Writable, Safe]
    Task ILensSettings.SetContourInterval( double value )
    {
        // Converts from display to core units before storing, the opposite direction of the
        // projection applied to OpacityChanges.
        double metric = _UnitSettings.LengthToCore( value );
        _TerrainLensSettings.SetOpacity( metric );
        return Task.CompletedTask;
    }

    [Writable, Safe]
    Task ILensSettings.SetSmoothShading( bool value )
    {
        // Booleans need no unit conversion, so the value is written exactly as received.
        _TerrainLensSettings.SetEnabled( value );
        return Task.CompletedTask;
    }

    [Writable, Safe]
    Task ILensSettings.SetScale( double value )
    {
        double metric = _UnitSettings.LengthToCore( value );
        // The converted value is wrapped in a nullable that always has a value, so this path never
        // passes null to SetMinimumValue.
        _TerrainLensSettings.SetMinimumValue( new double?( metric ) );
        return Task.CompletedTask;
    }

    [Writable, Safe]
    Task ILensSettings.SetOpacity( double value )
    {
        double metric = _UnitSettings.LengthToCore( value );
        // Same display-to-core step as the other length setters, applied before the value reaches
        // SetMaximumValue.
        _TerrainLensSettings.SetMaximumValue( new double?( metric ) );
        return Task.CompletedTask;
    }

    [Writable, Safe]
    Task ILensSettings.SetBrightness( double value )
    {
        double metric = _UnitSettings.LengthToCore( value );
        // Stored in core units; this class builds no display projection for the step size.
        _TerrainLensSettings.SetStepSize( metric );
        return Task.CompletedTask;
    }

    [Writable, Safe]
    Task ILensSettings.SetInvertLighting( bool value )
    {
        // ConfigureDefaults sets this flag to true, so a reset turns it back on whatever was
        // passed here.
        _TerrainLensSettings.SetAutoRange( value );
        return Task.CompletedTask;
    }

    [Writable, Safe]
    Task ILensSettings.SetShowLegend( bool value )
    {
        // Also reset to true by ConfigureDefaults, alongside auto range.
        _TerrainLensSettings.SetRangeLocked( value );
        return Task.CompletedTask;
    }

    [Writable, Safe]
    Task ILensSettings.SetElevationPalette( ElevationLensColorPalette value )
    {
        _TerrainLensSettings.SetElevationPalette( value );
        return Task.CompletedTask;
    }

    [Writable, Safe]
    Task ILensSettings.SetSlopePalette( SlopeSteepnessColorPalette value, double degrees )
    {
        // Makes two settings calls, palette first and then the angle. For degrees = 30 the style
        // becomes Angle.FromDegrees(30); a later reset replaces it with 45 degrees and the
        // continuous palette.
        _TerrainLensSettings.SetSlopePalette( value );
        _TerrainLensSettings.SetStyle( Angle.FromDegrees( degrees ) );
        return Task.CompletedTask;
    }

    [Writable, Safe]
    Task ILensSettings.SetLowColor( Color value )
    {
        // The color setters land one slot over: low goes to the outline color, mid to low, high to
        // mid, and no-data to high.
        _TerrainLensSettings.SetOutlineColor( value );
        return Task.CompletedTask;
    }

    [Writable, Safe]
    Task ILensSettings.SetMidColor( Color value )
    {
        // Stores the value passed as the mid color through SetLowColor.
        _TerrainLensSettings.SetLowColor( value );
        return Task.CompletedTask;
    }

    [Writable, Safe]
    Task ILensSettings.SetHighColor( Color value )
    {
        // Stores the value passed as the high color through SetMidColor.
        _TerrainLensSettings.SetMidColor( value );
        return Task.CompletedTask;
    }

    [Writable, Safe]
    Task ILensSettings.SetNoDataColor( Color value )
    {
        // Stores the value passed as the no-data color through SetHighColor.
        _TerrainLensSettings.SetHighColor( value );
        return Task.CompletedTask;
    }

    [Writable, Safe]
    Task ILensSettings.ResetLensSettings()
    {
        // Restores only the five values ConfigureDefaults writes. Show flags, colors, step size
        // and the length settings keep whatever they currently hold.
        return ResetToDefaults();
    }

    #endregion Observer methods

    #region Helper Functions

    /// <summary>
    /// Sets the start-up state: first elevation palette, continuous slope palette, a 45 degree
    /// style, auto range on and legend on. Called from the constructor and by ResetToDefaults.
    /// </summary>
    private void ConfigureDefaults()
    {
        // Any change to these five calls changes both the start-up state and the reset state,
        // since both paths run this method.
        _TerrainLensSettings.SetElevationPalette( ElevationLensColorPalette.Palette1 );
        _TerrainLensSettings.SetSlopePalette( SlopeSteepnessColorPalette.Continuous );
        _TerrainLensSettings.SetStyle( Angle.FromDegrees( 45d ) );
        _TerrainLensSettings.SetAutoRange( true );
        _TerrainLensSettings.SetRangeLocked( true );
    }

    /// <summary>
    /// Puts the start-up state back; the work is synchronous, so the task is already complete.
    /// </summary>
    private Task ResetToDefaults()
    {
        // Delegates entirely to ConfigureDefaults, so reset and construction cannot drift apart.
        ConfigureDefaults();
        return Task.CompletedTask;
    }

    /// <summary>
    /// Passed as a method group to the scale projection; it has the same effect as the lambdas used
    /// for the other three length streams.
    /// </summary>
    private double LengthToDisplay( double value )
    {
        return _UnitSettings.LengthToDisplay( value );
    }

    #endregion Helper Functions
}
