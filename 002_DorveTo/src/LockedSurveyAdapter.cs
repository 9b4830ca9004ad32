/*
 * Several unrelated internal classes share this file. LockedSurveyAdapter implements
 * IStyleWriter2: each setter takes the sync root lock from the execution context, casts its
 * interface argument to one concrete model type, applies the change and calls NotifyChanged before
 * the lock is released. DxfHeaderFactory builds one DXF exporter per call. ImportStep holds the
 * callbacks and mutable progress state of one import step. ProjectIdentity turns a stored name or
 * Guid into an auth token. ReloadCoordinator runs a fixed sequence of reset, enable and refresh
 * calls, and ModuleRevisionAttribute tags a module with an integer revision.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Every setter downcasts its argument, for example IVisibleItem3 to MarkerViewModel or
/// IPolygonShape to GwmArgs. An argument of any other implementation throws InvalidCastException
/// inside the lock, so the lock is released by the lock statement and no notification is sent.
/// </summary>
internal sealed class LockedSurveyAdapter : IStyleWriter2 {
    /// <summary>
    /// Used only by SetText, to turn a text string into the stream items given to the shape.
    /// </summary>
    readonly IStreamSerializer _streamSerializer;
    /// <summary>
    /// Supplies the object every setter locks on, so all updates through this adapter run one at a
    /// time against any other code that locks the same root.
    /// </summary>
    readonly ExecutionContext _executionContext;
    /// <summary>
    /// Called once at the end of every setter, still inside the lock, after the model change has
    /// been applied.
    /// </summary>
    readonly ChangeNotifier _changeNotifier;
    /// <summary>
    /// Used only by SetColorValue, which maps a ColorValue to the value passed to UpdateOpacity.
    /// </summary>
    readonly IGridCellInfo _gridCellInfo;

    /// <summary>
    /// The dependencies are stored without null checks, so a null one only fails when a setter
    /// first uses it.
    /// </summary>
    public LockedSurveyAdapter(IStreamSerializer streamSerializer, ExecutionContext executionContext, ChangeNotifier changeNotifier, IGridCellInfo gridCellInfo) {
        _streamSerializer = streamSerializer;
        _executionContext = executionContext;
        _changeNotifier = changeNotifier;
        _gridCellInfo = gridCellInfo;
    }

    /// <summary>
    /// The double-based Vector32 is converted to the float vector the marker model stores before
    /// UpdateShape is called.
    /// </summary>
    void IStyleWriter2.SetPosition(IVisibleItem3 item, Vector32 shape) {
        lock (_executionContext.GetSyncRoot()) {
            ((MarkerViewModel)item).UpdateShape(VectorExtensions.ToFloatVector(shape));
            // The notification comes after the update and before the lock is released, so the
            // change and its notification form one locked step.
            _changeNotifier.NotifyChanged();
        }
    }

    void IStyleWriter2.SetColor(IVisibleItem3 item, DorveTo.Core.Common.Toolkit.Color.Color color) {
        lock (_executionContext.GetSyncRoot()) {
            ((MarkerViewModel)item).UpdateFillColor(color);
            _changeNotifier.NotifyChanged();
        }
    }

    /// <summary>
    /// The PointSymbolSize enum is converted to a numeric size by DrawingScales.GetSize; the marker
    /// never receives the enum itself.
    /// </summary>
    void IStyleWriter2.SetSymbolSize(IVisibleItem3 item, DorveTo.Core.Common.Domain.Drawing.PointSymbolSize size) {
        lock (_executionContext.GetSyncRoot()) {
            ((MarkerViewModel)item).UpdateSize(DrawingScales.GetSize(size));
            _changeNotifier.NotifyChanged();
        }
    }

    /// <summary>
    /// The grid cell lookup happens inside the lock, and its result is what UpdateOpacity receives.
    /// </summary>
    void IStyleWriter2.SetColorValue(IVisibleItem3 item, ColorValue value) {
        lock (_executionContext.GetSyncRoot()) {
            ((MarkerViewModel)item).UpdateOpacity(_gridCellInfo.GetCellStyle(value));
            _changeNotifier.NotifyChanged();
        }
    }

    void IStyleWriter2.SetVisible(IVisibleItem3 item, bool visible) {
        lock (_executionContext.GetSyncRoot()) {
            ((MarkerViewModel)item).UpdateVisible(visible);
            _changeNotifier.NotifyChanged();
        }
    }

    void IStyleWriter2.SetSelected(IVisibleItem3 item, bool selected) {
        lock (_executionContext.GetSyncRoot()) {
            ((MarkerViewModel)item).UpdateIsSelected(selected);
            _changeNotifier.NotifyChanged();
        }
    }

    void IStyleWriter2.SetSymbolVisible(IVisibleItem3 item, bool highlighted) {
        lock (_executionContext.GetSyncRoot()) {
            ((MarkerViewModel)item).UpdateIsHighlighted(highlighted);
            _changeNotifier.NotifyChanged();
        }
    }

    /// <summary>
    /// For markers, the lock flag is passed to UpdateIsActive; SetLocked overloads for other
    /// argument types reach different members.
    /// </summary>
    void IStyleWriter2.SetLocked(IVisibleItem3 item, bool active) {
        lock (_executionContext.GetSyncRoot()) {
            ((MarkerViewModel)item).UpdateIsActive(active);
            _changeNotifier.NotifyChanged();
        }
    }

    void IStyleWriter2.SetPoints(IPolygonShape shape, ItemList vertices) {
        lock (_executionContext.GetSyncRoot()) {
            var polygon = (GwmArgs)shape;
            // ToList runs the projection now, while the lock is held, so RefreshGeoSpatialPointList gets a
            // finished list rather than a lazy sequence. An empty input sets an empty vertex list.
            polygon.RefreshGeoSpatialPointList(System.Linq.Enumerable.ToList<Vector34>(System.Linq.Enumerable.Select<Vector32, Vector34>(vertices, vertex => VectorExtensions.ToFloatVector(vertex))));
            _changeNotifier.NotifyChanged();
        }
    }

    void IStyleWriter2.SetPoint(IPolygonShape shape, int index, Vector32 vertex) {
        lock (_executionContext.GetSyncRoot()) {
            var polygon = (GwmArgs)shape;
            // Copies the vertices, replaces one entry and writes the whole list back. An index
            // outside 0..Count-1 throws from the list indexer before RefreshGeoSpatialPointList runs, so the
            // polygon is left unchanged and no notification is sent.
            var list = System.Linq.Enumerable.ToList<Vector34>(polygon.GetGeoPointList());
            list[index] = VectorExtensions.ToFloatVector(vertex);
            polygon.RefreshGeoSpatialPointList(list);
            _changeNotifier.NotifyChanged();
        }
    }

    /// <summary>
    /// The new vertex is always appended at the end: a polygon with 3 vertices gets 4, and the new
    /// one is at index 3. The whole list is then written back in one call, like SetPoint.
    /// </summary>
    void IStyleWriter2.AddPoint(IPolygonShape shape, Vector32 vertex) {
        lock (_executionContext.GetSyncRoot()) {
            var polygon = (GwmArgs)shape;
            var list = System.Linq.Enumerable.ToList<Vector34>(polygon.GetGeoPointList());
            list.Add(VectorExtensions.ToFloatVector(vertex));
            polygon.RefreshGeoSpatialPointList(list);
            _changeNotifier.NotifyChanged();
        }
    }

    /// <summary>
    /// Polygon setters address GwmArgs through its own members (SetColor, SetLineWidth,
    /// SetVisibility, SetSelection), not through the marker methods above.
    /// </summary>
    void IStyleWriter2.SetLineColor(IPolygonShape shape, DorveTo.Core.Common.Toolkit.Color.Color color) {
        lock (_executionContext.GetSyncRoot()) {
            ((GwmArgs)shape).SetColor(color);
            _changeNotifier.NotifyChanged();
        }
    }

    /// <summary>
    /// LineThickness goes through the same DrawingScales.GetSize conversion as symbol and text
    /// sizes before it becomes a line width.
    /// </summary>
    void IStyleWriter2.SetLineThickness(IPolygonShape shape, DorveTo.Core.Common.Domain.Drawing.LineThickness thickness) {
        lock (_executionContext.GetSyncRoot()) {
            ((GwmArgs)shape).SetLineWidth(DrawingScales.GetSize(thickness));
            _changeNotifier.NotifyChanged();
        }
    }

    void IStyleWriter2.SetClosed(IPolygonShape shape, bool closed) {
        lock (_executionContext.GetSyncRoot()) {
            ((GwmArgs)shape).SetVisibility(closed);
            _changeNotifier.NotifyChanged();
        }
    }

    void IStyleWriter2.SetSelected(IPolygonShape shape, bool selected) {
        lock (_executionContext.GetSyncRoot()) {
            ((GwmArgs)shape).SetSelection(selected);
            _changeNotifier.NotifyChanged();
        }
    }

    /// <summary>
    /// The SetVisible overloads reach different members depending on the argument type:
    /// ChangeEnabled for IRenderable, SetHighlight for IColorItem, SetManualSelection for
    /// IPolygonShape and UpdateVisible for IVisibleItem3.
    /// </summary>
    void IStyleWriter2.SetVisible(IRenderable renderable, bool selected) {
        lock (_executionContext.GetSyncRoot()) {
            ((ColorSettingsModel)renderable).ChangeEnabled(selected);
            _changeNotifier.NotifyChanged();
        }
    }

    void IStyleWriter2.SetVisible(IColorItem item, bool selected) {
        lock (_executionContext.GetSyncRoot()) {
            ((MarkerStyle)item).SetHighlight(selected);
            _changeNotifier.NotifyChanged();
        }
    }

    void IStyleWriter2.SetVisible(IPolygonShape shape, bool highlighted) {
        lock (_executionContext.GetSyncRoot()) {
            ((GwmArgs)shape).SetManualSelection(highlighted);
            _changeNotifier.NotifyChanged();
        }
    }

    /// <summary>
    /// For IRenderable the lock flag goes to ChangeSelected, and for IPolygonShape to
    /// SetDelineation.
    /// </summary>
    void IStyleWriter2.SetLocked(IRenderable renderable, bool highlighted) {
        lock (_executionContext.GetSyncRoot()) {
            ((ColorSettingsModel)renderable).ChangeSelected(highlighted);
            _changeNotifier.NotifyChanged();
        }
    }

    void IStyleWriter2.SetLocked(IPolygonShape shape, bool active) {
        lock (_executionContext.GetSyncRoot()) {
            ((GwmArgs)shape).SetDelineation(active);
            _changeNotifier.NotifyChanged();
        }
    }

    void IStyleWriter2.SetSelected(ITextShape shape, bool active) {
        lock (_executionContext.GetSyncRoot()) {
            ((EtdArgs)shape).SetActive(active);
            _changeNotifier.NotifyChanged();
        }
    }

    /// <summary>
    /// For IColoredItem the selection flag is passed to ColorStateNotifier.MarkDirty.
    /// </summary>
    void IStyleWriter2.SetSelected(IColoredItem item, bool active) {
        lock (_executionContext.GetSyncRoot()) {
            ((ColorStateNotifier)item).MarkDirty(active);
            _changeNotifier.NotifyChanged();
        }
    }

    void IStyleWriter2.SetFrames(IRenderable renderable, ReadOnlyFrameList points) {
        lock (_executionContext.GetSyncRoot()) {
            var model = (ColorSettingsModel)renderable;
            // Projects the points to float points and materialises the list inside the lock, in
            // the same way as RefreshGeoSpatialPointList.
            model.UpdateItems(System.Linq.Enumerable.ToList<Point22>(System.Linq.Enumerable.Select<Point2D, Point22>(points, point => VectorExtensions.ToFloatPoint2D(point))));
            _changeNotifier.NotifyChanged();
        }
    }

    /// <summary>
    /// The filled flag is applied to the renderable through ChangeVisibility; its fill color is set
    /// separately by SetFillColor.
    /// </summary>
    void IStyleWriter2.SetFilled(IRenderable renderable, bool displayed) {
        lock (_executionContext.GetSyncRoot()) {
            ((ColorSettingsModel)renderable).ChangeVisibility(displayed);
            _changeNotifier.NotifyChanged();
        }
    }

    void IStyleWriter2.SetFillColor(IRenderable renderable, DorveTo.Core.Common.Toolkit.Color.Color color) {
        lock (_executionContext.GetSyncRoot()) {
            ((ColorSettingsModel)renderable).ChangeColor(color);
            _changeNotifier.NotifyChanged();
        }
    }

    /// <summary>
    /// For IColorItem, SetHighlighted is the overload that reaches MarkerStyle.SetVisible, while
    /// SetVisible reaches SetHighlight.
    /// </summary>
    void IStyleWriter2.SetHighlighted(IColorItem item, bool visible) {
        lock (_executionContext.GetSyncRoot()) {
            ((MarkerStyle)item).SetVisible(visible);
            _changeNotifier.NotifyChanged();
        }
    }

    void IStyleWriter2.SetColored(IColoredItem item, bool visible) {
        lock (_executionContext.GetSyncRoot()) {
            ((ColorStateNotifier)item).SetVisible(visible);
            _changeNotifier.NotifyChanged();
        }
    }

    /// <summary>
    /// The font style and settings state are read from the shape through the interface, and the
    /// serializer runs before the EtdArgs cast. If the shape has another type, parsing is done but
    /// nothing is set and no notification is sent.
    /// </summary>
    void IStyleWriter2.SetText(ITextShape shape, string text) {
        lock (_executionContext.GetSyncRoot()) {
            var items = _streamSerializer.ReadStreamItems(text, shape.GetFontStyle(), shape.GetSettingsState());
            ((IShapeProperties)(EtdArgs)shape).SetContent(items);
            _changeNotifier.NotifyChanged();
        }
    }

    /// <summary>
    /// The position is converted to a float vector and applied through
    /// IShapeProperties.SetMaterial.
    /// </summary>
    void IStyleWriter2.SetTextPosition(ITextShape shape, Vector32 position) {
        lock (_executionContext.GetSyncRoot()) {
            ((IShapeProperties)(EtdArgs)shape).SetMaterial(VectorExtensions.ToFloatVector(position));
            _changeNotifier.NotifyChanged();
        }
    }

    /// <summary>
    /// The bold flag is passed on as IShapeProperties.SetVisible.
    /// </summary>
    void IStyleWriter2.SetBold(ITextShape shape, bool visible) {
        lock (_executionContext.GetSyncRoot()) {
            ((IShapeProperties)(EtdArgs)shape).SetVisible(visible);
            _changeNotifier.NotifyChanged();
        }
    }

    void IStyleWriter2.SetTextColor(ITextShape shape, DorveTo.Core.Common.Toolkit.Color.Color color) {
        lock (_executionContext.GetSyncRoot()) {
            ((IShapeProperties)(EtdArgs)shape).SetColor(color);
            _changeNotifier.NotifyChanged();
        }
    }

    /// <summary>
    /// The scale depends only on the argument, so it is computed before the lock is taken. The
    /// converted value is applied through SetOpacity.
    /// </summary>
    void IStyleWriter2.SetTextSize(ITextShape shape, DorveTo.Core.Common.Domain.Drawing.TextSize size) {
        float scale = DrawingScales.GetSize(size);
        lock (_executionContext.GetSyncRoot()) {
            ((IShapeProperties)(EtdArgs)shape).SetOpacity(scale);
            _changeNotifier.NotifyChanged();
        }
    }

    /// <summary>
    /// Both endpoints are converted to float points and passed to Update together, so the dimension
    /// is never stored with only one endpoint changed.
    /// </summary>
    void IStyleWriter2.SetDimension(Dimension dimension, Point2D start, Point2D end) {
        lock (_executionContext.GetSyncRoot()) {
            ((FomArgs)dimension).Update(VectorExtensions.ToFloatPoint2D(start), VectorExtensions.ToFloatPoint2D(end));
            _changeNotifier.NotifyChanged();
        }
    }
}

/// <summary>
/// Each call returns a new exporter. The DXF version is fixed at AutoCad2013 whatever the unit, and
/// the length unit is passed through unchanged.
/// </summary>
internal sealed class DxfHeaderFactory : IUnitConverter2 {
    IDrawingSurface IUnitConverter2.GetLengthSetter(DorveTo.Core.Common.Domain.MeasurementSystem.LengthUnit unit) {
        return new DxfExporter(netDxf.Header.DxfVersion.AutoCad2013, unit);
    }
}

/// <summary>
/// Holds the fixed configuration of one import step (sequence, callbacks, skippable flag, allowed
/// values) together with mutable completion, state and current-provider values that callers read
/// and replace through the getters and setters.
/// </summary>
internal sealed class ImportStep {
    /// <summary>
    /// Builds the list returned by GetMessages from whichever provider is current at that moment.
    /// </summary>
    readonly Func<IFlagProvider, System.Collections.Generic.List<string>> _messagesCallback;
    readonly System.Diagnostics.Stopwatch _stopwatch;
    readonly int _sequence;
    readonly Func<IFlagProvider, System.Threading.Tasks.Task> _asyncAction;
    readonly bool _isSkippable;
    readonly System.Collections.Generic.IEnumerable<string> _allowedValues;
    readonly Func<IFlagProvider, Func<double, bool>, DorveTo.Core.Common.Toolkit.Validation.ValidationMessage> _validator;
    bool _isCompleted;
    DorveTo.Core.Common.Domain.ImportPreprocess.ImportPreprocessState _state;
    /// <summary>
    /// Replaced by SetCurrent. GetMessages always passes the latest value to the messages callback.
    /// </summary>
    IFlagProvider _current;
    readonly Func<IFlagProvider, System.Threading.Tasks.Task<IFlagProvider>> _transform;

    public ImportStep(int sequence, Func<IFlagProvider, System.Threading.Tasks.Task> asyncAction, bool isSkippable, System.Collections.Generic.IEnumerable<string> allowedValues, Func<IFlagProvider, System.Collections.Generic.List<string>> messagesCallback, Func<IFlagProvider, Func<double, bool>, DorveTo.Core.Common.Toolkit.Validation.ValidationMessage> validator, DorveTo.Core.Common.Domain.ImportPreprocess.ImportPreprocessState state, IFlagProvider current, Func<IFlagProvider, System.Threading.Tasks.Task<IFlagProvider>> transform) {
        _sequence = sequence;
        _asyncAction = asyncAction;
        _isSkippable = isSkippable;
        _allowedValues = allowedValues;
        _messagesCallback = messagesCallback;
        _validator = validator;
        // The constructor goes through the setters, so the initial state and provider are stored
        // exactly as later updates would store them.
        SetState(state);
        SetCurrent(current);
        _transform = transform;
        // A new step always starts as not completed, whatever the other arguments.
        SetCompleted(false);
        // The stopwatch starts running at construction, so its elapsed time includes the wait
        // before the step runs. GetStopwatch returns this same instance, so callers can stop or
        // read it.
        _stopwatch = System.Diagnostics.Stopwatch.StartNew();
    }

    public System.Diagnostics.Stopwatch GetStopwatch() {
        return _stopwatch;
    }

    public int GetSequence() {
        return _sequence;
    }

    public Func<IFlagProvider, System.Threading.Tasks.Task> GetAsyncAction() {
        return _asyncAction;
    }

    public bool IsSkippable() {
        return _isSkippable;
    }

    public System.Collections.Generic.IEnumerable<string> GetAllowedValues() {
        return _allowedValues;
    }

    public Func<IFlagProvider, Func<double, bool>, DorveTo.Core.Common.Toolkit.Validation.ValidationMessage> GetValidator() {
        return _validator;
    }

    public bool IsCompleted() {
        return _isCompleted;
    }

    public void SetCompleted(bool completed) {
        _isCompleted = completed;
    }

    public DorveTo.Core.Common.Domain.ImportPreprocess.ImportPreprocessState GetState() {
        return _state;
    }

    public void SetState(DorveTo.Core.Common.Domain.ImportPreprocess.ImportPreprocessState state) {
        _state = state;
    }

    public IFlagProvider GetCurrent() {
        return _current;
    }

    public void SetCurrent(IFlagProvider current) {
        _current = current;
    }

    public Func<IFlagProvider, System.Threading.Tasks.Task<IFlagProvider>> GetTransform() {
        return _transform;
    }

    /// <summary>
    /// The callback is run on every call, not cached, so two calls with a SetCurrent in between can
    /// return different lists. A null callback throws NullReferenceException here.
    /// </summary>
    public System.Collections.Generic.List<string> GetMessages() {
        var cb = _messagesCallback;
        var result = cb(GetCurrent());
        return result;
    }
}

/// <summary>
/// Stores an account Guid and a user name that can only be set through the IUserIdentity methods,
/// since the accessors are private.
/// </summary>
internal sealed class ProjectIdentity : IUserIdentity {
    System.Guid _identity;
    string _name;

    System.Guid GetIdentity() {
        return _identity;
    }

    void SetIdentity(System.Guid identity) {
        _identity = identity;
    }

    string GetName() {
        return _name;
    }

    void SetName(string name) {
        _name = name;
    }

    /// <summary>
    /// The name wins when it has at least one character. When it is null or empty, the Guid's
    /// string form is returned, for example a 36-character hyphenated value, so a token is returned
    /// even if SetUserName was never called.
    /// </summary>
    string IUserIdentity.GetAuthToken() {
        if (string.IsNullOrEmpty(GetName())) {
            return GetIdentity().ToString();
        }
        return GetName();
    }

    void IUserIdentity.SetAccountId(System.Guid identity) {
        SetIdentity(identity);
    }

    void IUserIdentity.SetUserName(string name) {
        SetName(name);
    }
}

/// <summary>
/// Coordinates a single reset-and-reload pass across thirteen collaborators injected through the
/// constructor.
/// </summary>
internal sealed class ReloadCoordinator : IFlagSetter {
    readonly IActivatable _activatable;
    readonly IEnabledSwitch _enabledSwitch;
    readonly IFlagSetter2 _flagSetter;
    readonly IResettable4 _resettable;
    readonly ImportRequestModel _importRequestModel;
    readonly LicenseModel _licenseModel;
    readonly UpdateModel _updateModel;
    readonly IRefreshable _refreshable;
    readonly IRefreshable3 _refreshable3;
    readonly IReloadable _reloadable;
    readonly INotifiable _notifiable;
    readonly IEnabledSink _enabledSink;
    readonly IEnabledToggle _enabledToggle;

    public ReloadCoordinator(IActivatable activatable, IEnabledSwitch enabledSwitch, IFlagSetter2 flagSetter, IResettable4 resettable, ImportRequestModel importRequestModel, LicenseModel licenseModel, UpdateModel updateModel, IRefreshable refreshable, IRefreshable3 refreshable3, IReloadable reloadable, INotifiable notifiable, IEnabledSink enabledSink, IEnabledToggle enabledToggle) {
        _activatable = activatable;
        _enabledSwitch = enabledSwitch;
        _flagSetter = flagSetter;
        _resettable = resettable;
        _importRequestModel = importRequestModel;
        _licenseModel = licenseModel;
        _updateModel = updateModel;
        _refreshable = refreshable;
        _refreshable3 = refreshable3;
        _reloadable = reloadable;
        _notifiable = notifiable;
        _enabledSink = enabledSink;
        _enabledToggle = enabledToggle;
    }

    /// <summary>
    /// The enabled flag goes to _enabledSwitch, _flagSetter and _enabledToggle, while sinkEnabled
    /// goes only to _enabledSink. The calls run in a fixed order, from activate and reset through
    /// the model resets, reload and notification to the final refresh. Nothing catches exceptions,
    /// so a failing call skips every call after it.
    /// </summary>
    void IFlagSetter.SetFlags(bool sinkEnabled, bool enabled) {
        _activatable.Activate();
        _resettable.Reset();
        _enabledSwitch.SetEnabled(enabled);
        _flagSetter.SetActive(enabled);
        _importRequestModel.Reset();
        _licenseModel.Flush();
        _updateModel.Refresh();
        _refreshable3.Refresh();
        _reloadable.Reload();
        _notifiable.OnNotified();
        _enabledSink.SetEnabled(sinkEnabled);
        _enabledToggle.SetEnabled(enabled);
        _refreshable.Refresh();
    }
}

/// <summary>
/// Allowed only on modules, at most once per module and not inherited. The revision is exposed as a
/// public readonly field set by the constructor.
/// </summary>
[AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
[ModuleMarker]
internal sealed class ModuleRevisionAttribute : Attribute {
    public readonly int Revision;

    public ModuleRevisionAttribute(int revision) {
        Revision = revision;
    }
}
