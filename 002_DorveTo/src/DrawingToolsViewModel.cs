/*
 * Holds the drawing-tool settings as fields: enabled flag, line mode, snapping, grid, offset
 * distance, angle, analysis profile, offset Z method and TIN edit mode. It exposes each setting
 * through a getter and an observable change stream, and accepts changes through setters reached
 * from several interfaces. Every setter compares the new value with the field, and only when it
 * differs stores it and pushes it into that setting's Subject. Line-mode changes are filtered by
 * the current log category, and any emission from the GUI mode source resets line mode to Free and
 * turns snapping off.
 */
using System;
using System.Threading.Tasks;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using DorveTo.Core.Common.Domain.Input;
using DorveTo.Core.Common.Toolkit.Observable;

/// <summary>
/// One instance serves all of these interfaces, so a change made through one is seen by readers of
/// another; for example, ILineDrawingState and IDrawingController share lineDrawingMode.
/// </summary>
internal sealed class DrawingToolsViewModel : IToggleSource, ElevationGrid2, IDrawingController, ILineDrawingState, IAnalysisSettings, IOffsetSettings, IEditTinModeService, IEditModeStore
{
    private readonly ISubject<bool> enabledSubject = new Subject<bool>();

    private readonly ISubject<LineDrawingMode> lineDrawingModeSubject = new Subject<LineDrawingMode>();

    private readonly ISubject<bool> snappingSubject = new Subject<bool>();

    private readonly ISubject<bool> gridVisibleSubject = new Subject<bool>();

    private readonly ISubject<double> scaledValueSubject = new Subject<double>();

    private readonly ISubject<Angle> toleranceSubject = new Subject<Angle>();

    private readonly ISubject<AnalysisProfile> profileSubject = new Subject<AnalysisProfile>();

    private readonly ISubject<OffsetZMethod> offsetZMethodSubject = new Subject<OffsetZMethod>();

    private readonly ISubject<EditTinMode> editTinModeSubject = new Subject<EditTinMode>();

    /// <summary>
    /// Queried on each line-mode change to decide which modes are allowed; only the Exact and
    /// Mitered categories restrict anything.
    /// </summary>
    private readonly ICurrentValueSource currentValueSource;

    /// <summary>
    /// Converts the offset distance between the caller's units and the core units kept in
    /// scaledValue.
    /// </summary>
    private readonly IUnitSettings2 unitSettings;

    private LineDrawingMode lineDrawingMode;

    private bool isSnapping;

    private bool isGridVisible;

    /// <summary>
    /// Held in core length units as produced by LengthToCore; it stays 0 until a threshold is set.
    /// </summary>
    private double scaledValue;

    private Angle tolerance;

    private AnalysisProfile profile;

    private OffsetZMethod offsetZMethod;

    /// <summary>
    /// Stays false until IToggleSource.SetEnabledAsync changes it, and is read back by
    /// ElevationGrid2.IsEnabled.
    /// </summary>
    private bool isEnabled;

    private EditTinMode editTinMode;

    public DrawingToolsViewModel(IGuiModeSource guiModeSource, ICurrentValueSource currentValueSource, IUnitSettings2 unitSettings)
    {
        this.currentValueSource = currentValueSource;
        this.unitSettings = unitSettings;
        // Defer with StartWith makes every subscriber first receive the field's value at the time
        // of subscription, then later changes. A plain Subject keeps no history, so the current
        // field is read when someone subscribes.
        EnabledChanged = Observable.Defer(() => enabledSubject.StartWith(this.isEnabled));
        LineDrawingModeChanged = Observable.Defer(() => lineDrawingModeSubject.StartWith(this.lineDrawingMode));
        SnappingChanged = Observable.Defer(() => snappingSubject.StartWith(this.isSnapping));
        GridVisibleChanged = Observable.Defer(() => gridVisibleSubject.StartWith(this.isGridVisible));
        ScaledValueChanged = Observable.Defer(() => scaledValueSubject.StartWith(this.unitSettings.LengthToDisplay(this.scaledValue)));
        ToleranceChanged = Observable.Defer(() => toleranceSubject.StartWith(this.tolerance));
        ProfileChanged = Observable.Defer(() => profileSubject.StartWith(this.profile));
        OffsetZMethodChanged = Observable.Defer(() => offsetZMethodSubject.StartWith(this.offsetZMethod));

        // The start value is the field's value when someone subscribes.
        this.editTinMode = EditTinMode.RemoveEdge;
        // DistinctUntilChanged is applied only to this stream; the other streams rely on their
        // setters' equality checks alone.
        EditTinModeChanged = Observable.Defer(() => editTinModeSubject.StartWith(this.editTinMode)).DistinctUntilChanged();

        this.profile = AnalysisProfile.Miter;
        // Free is set before the subscription below, so if the GUI mode source emits while
        // subscribing, the reset finds line mode already Free and emits nothing for it.
        this.lineDrawingMode = LineDrawingMode.Free;

        // The notification's value is not used; every emission calls ResetDrawingOptions.
        guiModeSource.BooUpdates().Subscribe(this.OnGuiModeChanged);
    }

    private IObservable<bool> EnabledChanged
    {
        get;
    }

    private IObservable<LineDrawingMode> LineDrawingModeChanged
    {
        get;
    }

    private IObservable<bool> SnappingChanged
    {
        get;
    }

    private IObservable<bool> GridVisibleChanged
    {
        get;
    }

    private IObservable<double> ScaledValueChanged
    {
        get;
    }

    private IObservable<Angle> ToleranceChanged
    {
        get;
    }

    private IObservable<AnalysisProfile> ProfileChanged
    {
        get;
    }

    private IObservable<OffsetZMethod> OffsetZMethodChanged
    {
        get;
    }

    private IObservable<EditTinMode> EditTinModeChanged
    {
        get;
    }

    LineDrawingMode ILineDrawingState.GetLineMode()
    {
        return this.lineDrawingMode;
    }

    /// <summary>
    /// This returns the same stream as IEditTinModeService.ObserveEditMode, so both interfaces see
    /// the same edit-mode changes.
    /// </summary>
    IObservable<EditTinMode> IEditModeStore.ObserveEditMode()
    {
        return this.EditTinModeChanged;
    }

    EditTinMode IEditModeStore.GetEditMode()
    {
        return this.editTinMode;
    }

    bool ILineDrawingState.IsSnapping()
    {
        return this.isSnapping;
    }

    bool ILineDrawingState.IsGridVisible()
    {
        return this.isGridVisible;
    }

    /// <summary>
    /// Returns the core-unit number stored by OnCommandScaledValue, which is the LengthToCore
    /// result rather than the value the caller passed to SetThreshold.
    /// </summary>
    double IOffsetSettings.GetOffset()
    {
        return this.scaledValue;
    }

    /// <summary>
    /// This is the same angle that IAnalysisSettings.SetMode writes and ModeChanges streams.
    /// </summary>
    Angle IOffsetSettings.GetAngle()
    {
        return this.tolerance;
    }

    AnalysisProfile IOffsetSettings.GetProfile()
    {
        return this.profile;
    }

    OffsetZMethod IOffsetSettings.GetOffsetZMethod()
    {
        return this.offsetZMethod;
    }

    bool ElevationGrid2.IsEnabled()
    {
        return this.isEnabled;
    }

    IObservable<bool> IToggleSource.ObserveEnabled()
    {
        return this.EnabledChanged;
    }

    IObservable<LineDrawingMode> IDrawingController.LineModeChanges()
    {
        return this.LineDrawingModeChanged;
    }

    IObservable<bool> IDrawingController.SnapChanges()
    {
        return this.SnappingChanged;
    }

    IObservable<bool> IDrawingController.GridChanges()
    {
        return this.GridVisibleChanged;
    }

    IObservable<double> IAnalysisSettings.ThresholdChanges()
    {
        return this.ScaledValueChanged;
    }

    IObservable<Angle> IAnalysisSettings.ModeChanges()
    {
        return this.ToleranceChanged;
    }

    IObservable<AnalysisProfile> IAnalysisSettings.ProfileChanges()
    {
        return this.ProfileChanged;
    }

    IObservable<OffsetZMethod> IAnalysisSettings.OffsetZMethodChanges()
    {
        return this.OffsetZMethodChanged;
    }

    IObservable<EditTinMode> IEditTinModeService.ObserveEditMode()
    {
        return this.EditTinModeChanged;
    }

    /// <summary>
    /// The Task is already completed, and Rx Subjects call subscribers inside OnNext, so
    /// enabled-stream subscribers have run before this returns.
    /// </summary>
    Task IToggleSource.SetEnabledAsync(bool value)
    {
        return this.OnCommandEnabled(value);
    }

    Task IDrawingController.ToggleSnap(bool value)
    {
        return this.OnCommandSnapping(value);
    }

    /// <summary>
    /// This synchronous path and IAnalysisSettings.SetOffsetZMethod both end in SetOffsetZMethod,
    /// so they share one equality check and one stream.
    /// </summary>
    void IOffsetSettings.SetOffsetZMethod(OffsetZMethod value)
    {
        this.SetOffsetZMethod(value);
    }

    /// <summary>
    /// This goes through the same category filter as IDrawingController.SetLineMode, and a rejected
    /// mode is dropped without any error.
    /// </summary>
    void ILineDrawingState.SetLineMode(LineDrawingMode value)
    {
        this.SetLineDrawingMode(value);
    }

    Task IDrawingController.SetLineMode(LineDrawingMode value)
    {
        return this.OnCommandLineDrawingMode(value);
    }

    Task IDrawingController.ToggleGrid(bool value)
    {
        return this.OnCommandGridVisible(value);
    }

    Task IAnalysisSettings.SetThreshold(double value)
    {
        return this.OnCommandScaledValue(value);
    }

    Task IAnalysisSettings.SetMode(Angle value)
    {
        return this.OnCommandTolerance(value);
    }

    Task IAnalysisSettings.SetProfile(AnalysisProfile value)
    {
        return this.OnCommandProfile(value);
    }

    Task IAnalysisSettings.SetOffsetZMethod(OffsetZMethod value)
    {
        return this.OnCommandOffsetZMethod(value);
    }

    Task IEditTinModeService.SetEditMode2(EditTinMode value)
    {
        return this.OnCommandEditTinMode(value);
    }

    /// <summary>
    /// Free passes the category filter under every category, so the line-mode part of the reset
    /// takes effect whenever the mode differs.
    /// </summary>
    private void ResetDrawingOptions()
    {
        this.SetLineDrawingMode(LineDrawingMode.Free);
        this.SetSnapping(false);
    }

    private void SetOffsetZMethod(OffsetZMethod offsetZMethod)
    {
        if (this.offsetZMethod != offsetZMethod)
        {
            this.offsetZMethod = offsetZMethod;
            this.offsetZMethodSubject.OnNext(offsetZMethod);
        }
    }

    private void SetLineDrawingMode(LineDrawingMode lineDrawingMode)
    {
        if (this.lineDrawingMode != lineDrawingMode)
        {
            bool ok = true;

            // Under Exact only Free is accepted, under Mitered every mode but GuidedBreakline is
            // accepted, and any other category accepts every mode. Example: with category Exact,
            // current mode Free and a request for GuidedBreakline, ok becomes false, so the field
            // stays Free and nothing is emitted.
            if (this.currentValueSource.GetCurrent() == LogCategory2.Exact)
            {
                ok = lineDrawingMode == LineDrawingMode.Free;
            }
            else if (this.currentValueSource.GetCurrent() == LogCategory2.Mitered)
            {
                ok = lineDrawingMode != LineDrawingMode.GuidedBreakline;
            }

            // A rejected change leaves the field and stream untouched and gives the caller no
            // signal; the Task-returning paths still hand back a completed Task.
            if (ok)
            {
                this.lineDrawingMode = lineDrawingMode;
                this.lineDrawingModeSubject.OnNext(lineDrawingMode);
            }
        }
    }

    private void SetSnapping(bool snapping)
    {
        if (this.isSnapping != snapping)
        {
            this.isSnapping = snapping;
            this.snappingSubject.OnNext(snapping);
        }
    }

    private void SetGridVisible(bool gridVisible)
    {
        if (this.isGridVisible != gridVisible)
        {
            this.isGridVisible = gridVisible;
            this.gridVisibleSubject.OnNext(gridVisible);
        }
    }

    private void SetScaledValue(double value)
    {
        // The comparison is an exact double comparison, so a request that converts to the same
        // core number as the stored one stores and emits nothing.
        if (this.scaledValue != value)
        {
            this.scaledValue = value;
            // Subscribers receive the value passed back through LengthToDisplay, not the stored
            // field. The stream and CurrentScaledValue can therefore report different numbers for
            // the same setting.
            double displayedVal = this.unitSettings.LengthToDisplay(value);
            this.scaledValueSubject.OnNext(displayedVal);
        }
    }

    /// <summary>
    /// This method is public and is also reached through IEditTinModeService.SetEditMode2 via
    /// OnCommandEditTinMode.
    /// </summary>
    public void SetEditMode(EditTinMode value)
    {
        if (this.editTinMode != value)
        {
            this.editTinMode = value;
            this.editTinModeSubject.OnNext(value);
        }
    }

    /// <summary>
    /// The parameter is discarded; whatever the GUI mode source sends, drawing options go back to
    /// Free with snapping off.
    /// </summary>
    private void OnGuiModeChanged(ObservableBoolean _)
    {
        this.ResetDrawingOptions();
    }

    private Task OnCommandEnabled(bool value)
    {
        if (this.isEnabled != value)
        {
            this.isEnabled = value;
            this.enabledSubject.OnNext(value);
        }

        return Task.CompletedTask;
    }

    private Task OnCommandSnapping(bool value)
    {
        this.SetSnapping(value);
        return Task.CompletedTask;
    }

    private Task OnCommandLineDrawingMode(LineDrawingMode lineDrawingMode)
    {
        this.SetLineDrawingMode(lineDrawingMode);
        return Task.CompletedTask;
    }

    private Task OnCommandGridVisible(bool value)
    {
        this.SetGridVisible(value);
        return Task.CompletedTask;
    }

    private Task OnCommandScaledValue(double value)
    {
        // The incoming value goes through LengthToCore before it is compared and stored, so the stored
        // field and the equality check use the converted unit rather than the caller's unit.
        var rawVal = this.unitSettings.LengthToCore(value);
        // Because the comparison happens after conversion, repeating a threshold that LengthToCore
        // maps to the stored number produces no emission.
        this.SetScaledValue(rawVal);
        return Task.CompletedTask;
    }

    private Task OnCommandTolerance(Angle value)
    {
        // No separate setter exists for tolerance; this command is the only writer of the field
        // after construction.
        if (this.tolerance != value)
        {
            this.tolerance = value;
            this.toleranceSubject.OnNext(value);
        }

        return Task.CompletedTask;
    }

    private Task OnCommandProfile(AnalysisProfile value)
    {
        // Apart from the Miter default set in the constructor, this is the only place the profile
        // changes.
        if (this.profile != value)
        {
            this.profile = value;
            this.profileSubject.OnNext(value);
        }

        return Task.CompletedTask;
    }

    private Task OnCommandOffsetZMethod(OffsetZMethod value)
    {
        this.SetOffsetZMethod(value);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Delegates to the public SetEditMode, so both entry points share one equality check and one
    /// emission.
    /// </summary>
    private Task OnCommandEditTinMode(EditTinMode value)
    {
        this.SetEditMode(value);
        return Task.CompletedTask;
    }
}
