/*
 * Drives one map camera each frame from pointer and keyboard input, scripted flights and
 * fit-to-bounds requests. BeginBatch does one of two things: it advances an active fly pattern, or
 * it applies pan, rotation, zoom and auto zoom and then eases the camera toward any pending target
 * location, rotation and view height. The flight and viewport interface methods mostly just set
 * those pending targets through MoveTo, SetTargetLocation and SetTargetRotation. Either the
 * smoothing in BeginBatch or the immediate apply in EndBatch then consumes them. Switching between
 * 2D and 3D replaces _camera with a new camera from the map controller. Busy state, rotation and
 * viewport mode are pushed to subscribers through subjects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using FlyPattern = DorveTo.Core.Common.Domain.Navigation.FlyPattern;
using Position = DorveTo.Core.Engine.Domain.Navigation.Position;
using ViewportMode = DorveTo.Core.Common.Domain.ViewportMode.ViewportMode;

internal sealed class CameraController: IBatchControl, IFlightController, IViewportModeProvider, IViewportService {

    /// <summary>
    /// Clamp limits each axis of a location to [-220000, 220000]; for example an x of 250000
    /// becomes 220000, while a y of -3000 is kept.
    /// </summary>
    private const double CoordinateLimit = 220000d;

    private readonly IValueConverter2 _converter;
    private readonly ISeriesCombiner _seriesCombiner;
    private readonly ICameraState _inputState;
    private readonly IToggleSetting _toggleSetting;
    private readonly IBoundsProvider _boundsProvider;
    private readonly IItemSelectionState _selectionState;
    private readonly GizmoFactory _gizmoFactory;
    private readonly IVisitor _visitor;
    private readonly IMapController _mapController;
    private readonly IStateFactory _stateFactory;
    private readonly Document2 _markerDocument;
    /// <summary>
    /// Busy changes seen by subscribers; DistinctUntilChanged means repeated SetBusy calls with the
    /// same value reach each subscriber only once.
    /// </summary>
    private readonly IObservable<bool> _busyChanges;
    private readonly IObservable<Quaternion> _rotationChanges;
    private readonly IObservable<ViewportMode> _viewportModeChanges;
    /// <summary>
    /// Ground height sampler; ComputeValue at a 2D world point gives the height used to convert
    /// between a Color2 camera's view height and a world Z.
    /// </summary>
    private readonly IMeasurementSource _heightSource;
    /// <summary>
    /// The subjects are plain Subjects with no replay, so a subscriber only sees values pushed
    /// after it subscribes.
    /// </summary>
    private readonly ISubject<bool> _busySubject = new Subject<bool>();
    private readonly ISubject<Quaternion> _rotationSubject = new Subject<Quaternion>();
    private readonly ISubject<ViewportMode> _viewportModeSubject = new Subject<ViewportMode>();

    /// <summary>
    /// Gates HandleAutoZoom; ResetFlags sets it to true and SetLoop overwrites it.
    /// </summary>
    private bool _autoZoomEnabled;
    /// <summary>
    /// Gates HandlePan; ResetFlags sets it to true and SetReverse overwrites it.
    /// </summary>
    private bool _panEnabled;
    /// <summary>
    /// Per-frame drift added by ApplyVelocity. It is set when a drag pan is released and zeroed by
    /// ClearTargets, the zoom handlers, the start of a rotation and the start of a flight.
    /// </summary>
    private Vector33 _velocity;
    /// <summary>
    /// Pending targets stay set until smoothing snaps to them, EndBatch applies them, or
    /// ClearTargets drops them.
    /// </summary>
    private Vector32? _targetLocation;
    /// <summary>
    /// Pending view height; it is only read through a Color2 cast of the camera.
    /// </summary>
    private float? _targetViewHeight;
    private Quaternion? _targetRotation;
    /// <summary>
    /// World point under the pointer when a drag pan started; each frame the camera is shifted so
    /// this point stays under the pointer, and it is cleared on release.
    /// </summary>
    private Vector32? _panAnchor;
    /// <summary>
    /// Pivot fixed on the first frame of a rotate drag, so later frames orbit the same point even
    /// if the pointer's hit point changes.
    /// </summary>
    private Vector32? _rotationPivot;
    /// <summary>
    /// Pointer origin recorded in the previous BeginBatch; pan and rotation measure their deltas
    /// against it.
    /// </summary>
    private Point2D _lastPointer;
    private bool _isRotating;
    /// <summary>
    /// Gizmo shown at the rotation pivot; it is passed to _visitor.Visit before it is replaced,
    /// when a rotation ends, and when a flight starts.
    /// </summary>
    private IMarkerShape _pivotMarker;
    /// <summary>
    /// Set only through SetBusy; while true, KeepAboveGround leaves the camera alone.
    /// </summary>
    private bool _isBusy;
    /// <summary>
    /// Enables keyboard pan and keyboard rotation; SetPaused assigns it directly.
    /// </summary>
    private bool _keysEnabled;
    /// <summary>
    /// While true, BeginBatch moves the camera from _flyPattern and ignores manual navigation.
    /// </summary>
    private bool _isFlying;
    /// <summary>
    /// Time of the first frame of the current drag pan; the camera does not follow the drag until
    /// 50 ms have passed.
    /// </summary>
    private DateTime? _panStartTime;
    private IMapViewState _flyPattern;
    /// <summary>
    /// Multiplier applied to GetZoom each frame when the active pattern is a RouteTracker.
    /// </summary>
    private double _patternSpeed;
    private ViewportMode _viewportMode;
    /// <summary>
    /// The active camera; SetViewportMode replaces it, so no other reference to the old camera
    /// should be kept.
    /// </summary>
    private IPoint _camera;

    /// <summary>
    /// Starts in 3D with a newly created camera made active, not busy, not flying, and with auto
    /// zoom and pan enabled. SetBusy(false) runs here before anyone can subscribe, so no subscriber
    /// receives that first value.
    /// </summary>
    public CameraController(
        IValueConverter2 converter,
        ISeriesCombiner seriesCombiner,
        IItemLookup itemLookup,
        ICameraState inputState,
        IToggleSetting toggleSetting,
        IBoundsProvider boundsProvider,
        IItemSelectionState selectionState,
        GizmoFactory gizmoFactory,
        IVisitor visitor,
        IMapController mapController,
        IStateFactory stateFactory,
        IPagedSource pagedSource) {
        _converter = converter;
        _seriesCombiner = seriesCombiner;
        _inputState = inputState;
        _toggleSetting = toggleSetting;
        _boundsProvider = boundsProvider;
        _selectionState = selectionState;
        _gizmoFactory = gizmoFactory;
        _visitor = visitor;
        _mapController = mapController;
        _stateFactory = stateFactory;
        _busyChanges = _busySubject.DistinctUntilChanged();
        _rotationChanges = _rotationSubject.DistinctUntilChanged();
        _viewportModeChanges = _viewportModeSubject.DistinctUntilChanged();
        _camera = _mapController.CreatePerspectiveCamera();
        _mapController.SetActiveCamera(_camera);
        _viewportMode = ViewportMode.Mode3D;
        _pivotMarker = null;
        SetBusy(false);
        _isFlying = false;
        _panStartTime = null;
        ResetFlags();
        _heightSource = pagedSource.GetItemAt(null, 100);
        // The marker document found here is reused for every pivot marker that ShowPivotMarker
        // creates.
        _markerDocument = itemLookup.FindItem(StringResolver.ResolveString(-1973128410));
    }

    IObservable<ViewportMode> IViewportService.ViewportModeChanges() {
        return _viewportModeChanges;
    }

    ViewportMode IViewportService.GetViewportMode() {
        return _viewportMode;
    }

    IObservable<bool> IFlightController.ObserveReady() {
        return _busyChanges;
    }

    IObservable<Quaternion> IFlightController.ObserveItems() {
        return _rotationChanges;
    }

    /// <summary>
    /// These two accessors return the camera's field of view and view angle directly, with no
    /// conversion.
    /// </summary>
    Angle IFlightController.GetCurrentTarget() {
        return _camera.GetFieldOfView();
    }

    Angle IFlightController.GetSelectedTarget() {
        return _camera.GetViewAngle();
    }

    ViewportMode IViewportModeProvider.GetViewportMode() {
        return _viewportMode;
    }

    private bool IsMode2D() {
        return _viewportMode == ViewportMode.Mode2D;
    }

    private bool IsMode3D() {
        return _viewportMode == ViewportMode.Mode3D;
    }

    /// <summary>
    /// Per-frame update, run under a lock on the object returned by CreateState. While the toggle
    /// setting is enabled, only the pointer is recorded, so the next normal frame does not see a
    /// large stale delta.
    /// </summary>
    void IBatchControl.BeginBatch() {
        lock (_stateFactory.CreateState()) {
            if (_toggleSetting.IsSettingEnabled()) {
                _lastPointer = _inputState.GetOrigin();
                return;
            }
            Vector32? lookAt = null;
            // Any pan, rotate, move, zoom key or nonzero scroll level stops a running flight in
            // the same frame, and manual handling takes over.
            if (_isFlying && IsUserInteracting())
                _isFlying = false;
            if (_isFlying) {
                if (IsMode3D()) {
                    Position position;
                    // A RouteTracker is advanced by speed times GetZoom; with a speed of 2 and
                    // GetZoom 0.5 that is 1.0, set as latitude. Other patterns get GetZoom / 10 as
                    // longitude instead.
                    if (_flyPattern is RouteTracker) {
                        double latitude = _patternSpeed * _inputState.GetZoom();
                        _flyPattern.SetLatitude(latitude);
                        position = _flyPattern.GetPosition();
                    }
                    else {
                        double longitude = _inputState.GetZoom() / 10d;
                        _flyPattern.SetLongitude(longitude);
                        position = _flyPattern.GetPosition();
                    }
                    _mapController.SetCameraPosition(_camera, ClampPosition(position));
                    // The pattern's last selection becomes the look-at point, so KeepAboveGround
                    // can re-aim the camera after lifting it.
                    lookAt = _flyPattern.GetLastSelection();
                }
            }
            else {
                // The order matters here. Pan and rotation read _lastPointer before it is updated,
                // the handlers set targets before ApplySmoothing consumes them, and velocity drift
                // is added last.
                if (_panEnabled)
                    HandlePan();
                lookAt = HandleRotation();
                // Keyboard rotation, zoom and auto zoom run only while the input state reports
                // IsEnabled; pan and mouse rotation do not depend on it.
                if (_inputState.IsEnabled()) {
                    HandleKeyboardRotation();
                    HandleZoom();
                    HandleAutoZoom();
                }
                ApplySmoothing();
                _lastPointer = _inputState.GetOrigin();
                ApplyVelocity();
            }
            // Runs in both branches, so flights and manual moves are both kept above ground, and
            // the rotation is published every frame.
            KeepAboveGround(lookAt);
            PublishRotation();
        }
    }

    /// <summary>
    /// Applies any pending view height, location and rotation immediately, without easing, and
    /// clears each one. The location is clamped again on the way out.
    /// </summary>
    void IBatchControl.EndBatch() {
        if (_targetViewHeight.HasValue) {
            Color2 orthographicCamera = _camera as Color2;
            _mapController.SetViewHeight(orthographicCamera, _targetViewHeight.Value);
            _targetViewHeight = null;
        }
        if (_targetLocation.HasValue) {
            Vector32 location = Clamp(_targetLocation.Value);
            _mapController.SetCameraLocation(_camera, location);
            _targetLocation = null;
        }
        if (_targetRotation.HasValue) {
            _mapController.SetCameraRotation(_camera, _targetRotation.Value);
            _targetRotation = null;
        }
    }

    /// <summary>
    /// Returns everything to its starting state: flight stopped, not busy, back in 3D (which
    /// recreates the camera only if the mode was 2D), targets and velocity cleared, and flags
    /// reset. The marker reference is dropped without a Visit call.
    /// </summary>
    void IBatchControl.CancelBatch() {
        _pivotMarker = null;
        _isFlying = false;
        _panStartTime = null;
        SetBusy(false);
        ((IViewportService)this).SetViewportMode(ViewportMode.Mode3D);
        ClearTargets();
        ResetFlags();
    }

    /// <summary>
    /// In 2D, heading becomes the second Euler angle of a top-down rotation. In 3D, the camera
    /// orbits a pivot about world Z: the previously selected item, or a point 500 units ahead if
    /// there is none.
    /// </summary>
    void IFlightController.SetTarget(Angle heading) {
        if (IsMode2D()) {
            Triad topView = new Triad(Angle.FromDegrees(-90d), heading, Angle.FromDegrees(0d));
            SetTargetRotation(QuaternionMath.FromEulerAngles(topView));
            return;
        }
        Vector32? focus = _selectionState.GetPreviousItem();
        Vector32 pivot;
        if (focus.HasValue)
            pivot = focus.Value;
        else {
            Vector32 location = _camera.GetLocation();
            Vector33 forward = _camera.GetForward();
            pivot = location + VectorExtensions2.Scale(forward, 500d);
        }
        // North (0,1,0) turned by heading about -Z is the direction the camera's flattened up
        // vector should face.
        Vector33 targetUp = VectorExtensions2.RotateAbout(new Vector33(0d, 1d, 0d), -Direction3D.UnitZ(), heading);
        Vector33 up = _camera.GetUp();
        up = new Vector33(up.X, up.Y, 0d);
        Vector33 cross = VectorExtensions2.Cross(up, targetUp);
        // The sign of the cross product's Z tells whether targetUp lies clockwise or
        // counterclockwise from the current flat up.
        double sign = cross.Z < 0d ? -1 : 1;
        Angle between = VectorExtensions2.AngularDistance(up, targetUp);
        // For example, with 30 degrees between the vectors and a positive sign, degrees is -60, so
        // the first RotateAround turns the camera by +60 degrees.
        double degrees = sign * between.ToDegrees() - 90d;
        Vector33 axis = new Vector33(0d, 0d, 1d);
        // The camera is rotated to the goal, its pose is stored as the target, and then it is
        // rotated back. It ends where it started, and smoothing carries it to the target over the
        // following frames.
        _mapController.RotateAround(_camera, pivot, axis, Angle.FromDegrees(-degrees));
        SetTargetLocation(_camera.GetLocation());
        SetTargetRotation(_camera.GetRotation());
        _mapController.RotateAround(_camera, pivot, axis, Angle.FromDegrees(degrees));
    }

    /// <summary>
    /// Frames the provider's whole bounds from straight above. The distance is half the larger side
    /// divided by tan(fov/2); for a 1000 by 600 area with tan(fov/2) of 0.577, that is 500 / 0.577,
    /// about 866.
    /// </summary>
    void IFlightController.Cancel() {
        Angle fieldOfView = _camera.GetFieldOfView();
        Envelope bounds = _boundsProvider.GetOptions();
        double distance = Math.Max(bounds.GetWidth(), bounds.GetHeight()) * 0.5 / Math.Tan(fieldOfView.Ordinate / 2d);
        double x = (bounds.GetMinX() + bounds.GetMaxX()) / 2d;
        double y = (bounds.GetMinY() + bounds.GetMaxY()) / 2d;
        // Height is the value from GetCellSize plus that distance, and the rotation of -90 degrees
        // about X points the camera down.
        double z = _boundsProvider.GetCellSize() + distance;
        SetTargetRotation(QuaternionMath.FromAxisAngle(Direction3D.UnitX(), Angle.FromDegrees(-90d)));
        MoveTo(new Vector32(x, y, z));
    }

    void IFlightController.AddWaypoint(Vector32 location) {
        MoveTo(location);
    }

    void IFlightController.AddItem(Quaternion rotation) {
        SetTargetRotation(rotation);
    }

    /// <summary>
    /// Fits the camera to the given bounds. 3D keeps the current viewing direction but limits its
    /// tilt from vertical; 2D looks straight down, keeping the current second and third Euler
    /// angles.
    /// </summary>
    void IFlightController.SetOptions(Envelope bounds) {
        Direction3D viewDirection = default;
        // This position is in world coordinates because GetPosition converts back from the scene.
        Position position = ((IFlightController)this).GetPosition();
        Vector32 location;
        Quaternion rotation;
        if (IsMode3D()) {
            Vector32 center = bounds.GetCenter();
            // The distance is the center-to-corner length divided by tan(fov/2), so the bounding
            // circle of the box fits the field of view.
            double distance = GeometryHelper.Distance(GeometryHelper.ToPoint2D(center), new Point2D(bounds.GetMinX(), bounds.GetMinY())) / Math.Tan(_camera.GetFieldOfView().Ordinate / 2d);
            Direction3D up = Direction3D.UnitZ();
            try {
                // Direction from the bounds center toward the current camera, so the new eye lands
                // on the same side; if this throws, -UnitZ is used instead.
                viewDirection = GeometryHelper.DirectionBetween(center, position.Location);
            }
            catch (Exception) {
                viewDirection = -Direction3D.UnitZ();
            }
            Angle maximumTilt = Angle.FromDegrees(55d);
            Angle tilt = VectorExtensions2.AngularDistance(up, viewDirection);
            Vector33 offset;
            // When the view is more than 55 degrees from vertical, the direction is blended toward
            // up. At an 80 degree tilt the ratio is 55/80 = 0.6875 and the up weight is 0.3125;
            // the normalized mix is the new direction.
            if (tilt > maximumTilt) {
                double ratio = maximumTilt.Ordinate / tilt.Ordinate;
                double remainder = 1d - ratio;
                offset = VectorExtensions2.Scale(VectorExtensions2.ToUnitVector(VectorExtensions2.Scale(viewDirection, ratio) + VectorExtensions2.Scale(up, remainder)), distance);
            }
            else {
                offset = VectorExtensions2.Scale(viewDirection, distance);
            }
            Vector32 eye = center + offset;
            Direction3D lookDirection = GeometryHelper.DirectionBetween(eye, center);
            Quaternion lookRotation = _mapController.GetLookRotation(_converter.ConvertDirection(lookDirection));
            location = eye;
            rotation = lookRotation;
        }
        else {
            Vector2D size = new Vector2D(bounds.GetWidth(), bounds.GetHeight());
            // 2D uses the half diagonal of the bounds rather than the larger side, and places the
            // eye above the bounds' maximum Z.
            double distance = size.GetLength() * 0.5 / Math.Tan(_camera.GetFieldOfView().Ordinate / 2d);
            double x = (bounds.GetMinX() + bounds.GetMaxX()) / 2d;
            double y = (bounds.GetMinY() + bounds.GetMaxY()) / 2d;
            double z = bounds.GetMaxZ() + distance;
            Quaternion current = position.Rotation;
            Triad angles = current.ToEulerAngles();
            Triad topView = new Triad(Angle.FromDegrees(-90d), angles.Second, angles.Third);
            location = new Vector32(x, y, z);
            rotation = QuaternionMath.FromEulerAngles(topView);
        }
        // MoveTo takes world coordinates and converts them to the scene, and also sets a view
        // height when the camera is a Color2.
        MoveTo(location);
        SetTargetRotation(rotation);
    }

    /// <summary>
    /// Converts the camera location back to world coordinates. For a Color2 camera the Z is rebuilt
    /// as the ground height at that XY plus the view height converted with ToFloatZ; for example,
    /// ground 40 plus view height 300 gives 340.
    /// </summary>
    Position IFlightController.GetPosition() {
        Vector32 location = _converter.ConvertBack(_camera.GetLocation());
        Color2 orthographicCamera = _camera as Color2;
        if (orthographicCamera != null) {
            double groundHeight = _heightSource.ComputeValue(GeometryHelper.ToPoint2D(location));
            double viewHeight = orthographicCamera.GetViewHeight();
            double worldViewHeight = _converter.ToFloatZ(viewHeight);
            double z = groundHeight + worldViewHeight;
            location = new Vector32(location.X, location.Y, z);
        }
        return new Position(location, _camera.GetRotation());
    }

    /// <summary>
    /// These three accessors return the camera's forward, right and up vectors converted to world
    /// space and normalized.
    /// </summary>
    Direction3D IFlightController.GetStartPoint() {
        return VectorExtensions2.ToUnitVector(_converter.ConvertVector(_camera.GetForward()));
    }

    Direction3D IFlightController.GetEndPoint() {
        return VectorExtensions2.ToUnitVector(_converter.ConvertVector(_camera.GetRight()));
    }

    Direction3D IFlightController.GetCenterPoint() {
        return VectorExtensions2.ToUnitVector(_converter.ConvertVector(_camera.GetUp()));
    }

    /// <summary>
    /// Mirrors Y of the camera up vector, flattens it, and takes its signed angle from north minus
    /// 90 degrees. The sign of the cross product with north picks the direction.
    /// </summary>
    Angle IFlightController.GetHeading() {
        Vector33 up = _camera.GetUp();
        Direction3D direction = Direction3D.Create(up.X, -up.Y, up.Z);
        Vector33 flat = new Vector33(direction.X, direction.Y, 0d);
        Vector33 north = new Vector33(0d, 1d, 0d);
        return Angle.FromDegrees((VectorExtensions2.Cross(north, direction).Z > 0d ? -1 : 1) * VectorExtensions2.AngularDistance(flat, north).ToDegrees() - 90d);
    }

    Quaternion IFlightController.ToRotation(Direction3D direction) {
        return _mapController.GetLookRotation(_converter.ConvertDirection(direction));
    }

    void IFlightController.SetActive(bool value) {
        SetBusy(value);
    }

    bool IFlightController.IsRunning() {
        return _isBusy;
    }

    /// <summary>
    /// A value of true enables keyboard pan and rotation.
    /// </summary>
    void IFlightController.SetPaused(bool value) {
        _keysEnabled = value;
    }

    /// <summary>
    /// Builds an orbit or line pattern from the current pose around the previously selected item,
    /// or around a point 500 units ahead. Oval and any other value build a CirclePattern. Flight
    /// starts at once, with no drift, and any pivot marker is handed to the visitor.
    /// </summary>
    void IFlightController.SetPattern(FlyPattern pattern) {
        Position position = _camera.GetPosition();
        Vector32? focus = _selectionState.GetPreviousItem();
        Vector32 center;
        if (focus.HasValue) {
            focus = _selectionState.GetPreviousItem();
            center = focus.Value;
        }
        else {
            Vector33 forward = _camera.GetForward();
            center = position.Location + VectorExtensions2.Scale(forward, 500d);
        }
        switch (pattern) {
            case FlyPattern.Circle:
                _flyPattern = new CirclePattern(position, center, new Func<Direction3D, Quaternion>(_mapController.GetLookRotation));
                break;
            case FlyPattern.Line:
                _flyPattern = new LinePattern(position, center, new Func<Direction3D, Quaternion>(_mapController.GetLookRotation));
                break;
            case FlyPattern.Oval:
            default:
                _flyPattern = new CirclePattern(position, center, new Func<Direction3D, Quaternion>(_mapController.GetLookRotation));
                break;
        }
        _isFlying = true;
        _velocity = new Vector33(0d, 0d, 0d);
        if (_pivotMarker != null)
            _visitor.Visit(_pivotMarker);
    }

    void IFlightController.SetPath(IReadOnlyList<Position> route, int startIndex, bool loop, double speed) {
        // Each waypoint's location is converted to scene coordinates while its rotation is kept.
        // The tracker interpolates rotations with the map controller's Slerp, and BeginBatch
        // advances it by speed times GetZoom each frame.
        List<Position> sceneRoute = route.Select(f => new Position(_converter.Convert(f.Location), f.Rotation)).ToList();
        _flyPattern = new RouteTracker(_seriesCombiner, sceneRoute, loop, startIndex, new Func<Quaternion, Quaternion, double, Quaternion>(_mapController.Slerp));
        _patternSpeed = speed;
        _isFlying = true;
        _velocity = new Vector33(0d, 0d, 0d);
        if (_pivotMarker != null)
            _visitor.Visit(_pivotMarker);
    }

    void IFlightController.Stop() {
        _isFlying = false;
    }

    void IFlightController.SetLoop(bool enabled) {
        _autoZoomEnabled = enabled;
    }

    public void SetReverse(bool enabled) {
        _panEnabled = enabled;
    }

    /// <summary>
    /// This call is only forwarded while flying; otherwise it is ignored.
    /// </summary>
    void IFlightController.SetSmoothing(bool enabled) {
        if (_isFlying)
            _flyPattern.SetAutoCenter(enabled);
    }

    void IFlightController.SetSpeed(double speed) {
        _patternSpeed = speed;
    }

    void IFlightController.Restart() {
        ResetFlags();
    }

    /// <summary>
    /// Does nothing if the mode is unchanged. Otherwise it drops pending targets and velocity,
    /// stops any flight, clears busy, and swaps in a new camera that keeps the XY and orientation.
    /// It then publishes the new mode.
    /// </summary>
    void IViewportService.SetViewportMode(ViewportMode mode) {
        if (mode == _viewportMode)
            return;
        ClearTargets();
        _isFlying = false;
        SetBusy(false);
        if (mode == ViewportMode.Mode2D) {
            Vector32 location = _camera.GetLocation();
            Quaternion rotation = _camera.GetRotation();
            double groundLevel = _selectionState.GetZoomLevel();
            // The perspective height above ground level becomes the view height, with a minimum of
            // 1. For Z 500 and ground 20 the view height is 480, and a camera at or below ground
            // gets 1.
            float viewHeight = Math.Max(1f, (float)(location.Z - groundLevel));
            Color2 orthographicCamera = _mapController.CreateOrthographicCamera();
            double height = GetTopViewHeight();
            // The Color2 camera sits at the fixed top-view height; its apparent height is carried
            // only by the view height.
            _mapController.SetCameraLocation(orthographicCamera, new Vector32(location.X, location.Y, height));
            _mapController.SetViewHeight(orthographicCamera, viewHeight);
            _mapController.SetCameraRotation(orthographicCamera, LevelRotation(rotation));
            _camera = orthographicCamera;
            _mapController.SetActiveCamera(orthographicCamera);
        }
        else {
            Vector32 location = _camera.GetLocation();
            // The cast holds because this branch is only reached when leaving 2D, where _camera is
            // the Color2 set above. For example, view height 300 over ground 20 puts the new
            // camera at Z 320.
            double height = ((Color2)_camera).GetViewHeight() + _selectionState.GetZoomLevel();
            Quaternion rotation = _camera.GetRotation();
            Brush3 perspectiveCamera = _mapController.CreatePerspectiveCamera();
            _mapController.SetCameraLocation(perspectiveCamera, new Vector32(location.X, location.Y, height));
            _mapController.SetCameraRotation(perspectiveCamera, rotation);
            _camera = perspectiveCamera;
            _mapController.SetActiveCamera(perspectiveCamera);
        }
        _viewportMode = mode;
        _viewportModeSubject.OnNext(mode);
    }

    /// <summary>
    /// Returns the Color2 view size converted with ToFloatZ, or null when the camera is not a
    /// Color2.
    /// </summary>
    Vector2D? IViewportService.GetPendingViewport() {
        Vector2D? extent = null;
        Color2 orthographicCamera = _camera as Color2;
        if (orthographicCamera != null) {
            Vector2D size = orthographicCamera.GetViewSize();
            double width = _converter.ToFloatZ(size.GetX());
            double height = _converter.ToFloatZ(size.GetY());
            extent = new Vector2D(width, height);
        }
        return extent;
    }

    private static Position ClampPosition(Position position) {
        return new Position(Clamp(position.Location), position.Rotation);
    }

    private static Vector32 Clamp(Vector32 location) {
        double x = Math.Max(-CoordinateLimit, Math.Min(CoordinateLimit, location.X));
        double y = Math.Max(-CoordinateLimit, Math.Min(CoordinateLimit, location.Y));
        double z = Math.Max(-CoordinateLimit, Math.Min(CoordinateLimit, location.Z));
        return new Vector32(x, y, z);
    }

    /// <summary>
    /// Keeps the second and third Euler angles and forces the first to -90 degrees, giving a
    /// straight-down rotation with the same heading.
    /// </summary>
    private static Quaternion LevelRotation(Quaternion rotation) {
        Triad angles = rotation.ToEulerAngles();
        return QuaternionMath.FromEulerAngles(new Triad(Angle.FromDegrees(-90d), angles.Second, angles.Third));
    }

    /// <summary>
    /// Converts a world location to the scene and makes it the target. For a Color2 camera it also
    /// targets a view height equal to the scene Z above the converted ground height, with a minimum
    /// of 0.1; scene Z 150 over ground 30 gives 120.
    /// </summary>
    private void MoveTo(Vector32 location) {
        Vector32 sceneLocation = _converter.Convert(location);
        SetTargetLocation(sceneLocation);
        if (_camera is Color2) {
            double groundHeight = _heightSource.ComputeValue(GeometryHelper.ToPoint2D(location));
            double sceneGroundHeight = _converter.ToFloatX(groundHeight);
            double viewHeight = Math.Max(0.1, sceneLocation.Z - sceneGroundHeight);
            _targetViewHeight = (float)viewHeight;
        }
    }

    private void PublishRotation() {
        _rotationSubject.OnNext(_camera.GetRotation());
    }

    /// <summary>
    /// This pushes on every call; repeats are filtered per subscriber by DistinctUntilChanged.
    /// </summary>
    private void SetBusy(bool value) {
        _isBusy = value;
        _busySubject.OnNext(_isBusy);
    }

    /// <summary>
    /// Any navigation action or a nonzero scroll level counts as interaction; BeginBatch uses this
    /// to end a flight.
    /// </summary>
    private bool IsUserInteracting() {
        return _inputState.Intersects(InputAction.Pan)
            || _inputState.Intersects(InputAction.Rotate)
            || _inputState.Intersects(InputAction.MoveLeft)
            || _inputState.Intersects(InputAction.MoveRight)
            || _inputState.Intersects(InputAction.MoveUp)
            || _inputState.Intersects(InputAction.MoveDown)
            || _inputState.Intersects(InputAction.ZoomIn)
            || _inputState.Intersects(InputAction.ZoomOut)
            || _inputState.GetLevel() != 0;
    }

    private void ResetFlags() {
        _autoZoomEnabled = true;
        _panEnabled = true;
    }

    /// <summary>
    /// Handles three cases in priority order: a drag pan while Pan is held, an inertial throw on
    /// the frame after release, and keyboard panning when no drag was in progress.
    /// </summary>
    private void HandlePan() {
        Point2D pointer = _inputState.GetOrigin();
        Vector32 pointerLocation = _selectionState.GetCurrentItem();
        // Keyboard pan needs keys enabled, at least one arrow action and no modifier, because
        // modifier plus arrows is handled as rotation by HandleKeyboardRotation.
        bool keyboardPan = _keysEnabled && (!_inputState.Intersects(InputAction.Modifier) && (_inputState.Intersects(InputAction.MoveUp) || _inputState.Intersects(InputAction.MoveLeft) || _inputState.Intersects(InputAction.MoveRight) || _inputState.Intersects(InputAction.MoveDown)));
        if (_inputState.Intersects(InputAction.Pan)) {
            // Dragging cancels pending targets and any drift every frame.
            ClearTargets();
            if (!_panStartTime.HasValue)
                _panStartTime = DateTime.Now;
            // During the first 50 ms of a drag nothing moves. After that the anchor is taken from
            // the pointer's current world point.
            if ((DateTime.Now - _panStartTime.Value).TotalMilliseconds > 50) {
                if (!_panAnchor.HasValue)
                    _panAnchor = pointerLocation;
                if (_lastPointer != pointer) {
                    float anchorHeight = (float)_panAnchor.Value.Z;
                    Vector32? hit = PickOnPlane(anchorHeight, pointer);
                    if (hit.HasValue) {
                        // The anchor and the new hit are on the same horizontal plane at the
                        // anchor's height. Moving the camera by anchor minus hit puts the anchor
                        // back under the pointer.
                        Vector33 offset = _panAnchor.Value - hit.Value;
                        Vector32 location = Clamp(_camera.GetLocation() + offset);
                        _mapController.SetCameraLocation(_camera, location);
                        return;
                    }
                }
            }
        }
        else {
            // On release, a held anchor becomes a throw. The plane movement between the last two
            // pointer positions, divided by GetZoom, scaled by 0.1 and negated, becomes _velocity.
            if (_panAnchor.HasValue) {
                if (_lastPointer != pointer) {
                    float anchorHeight = (float)_panAnchor.Value.Z;
                    Vector32? currentHit = PickOnPlane(anchorHeight, pointer);
                    Vector32? previousHit = PickOnPlane(anchorHeight, _lastPointer);
                    if (currentHit.HasValue && previousHit.HasValue) {
                        _velocity = -(GeometryHelper.VectorBetween(previousHit.Value, currentHit.Value) / _inputState.GetZoom());
                        _velocity = VectorExtensions2.Scale(_velocity, 0.1);
                        double speed = _velocity.Length;
                        // Slow releases are dropped. With GetZoom 0.02, a 30 pixel move gives
                        // 1500, which passes the 1250 threshold; a 4 unit hit delta then gives 4 /
                        // 0.02 * 0.1 = 20. Any throw longer than 200 is scaled back to a length of
                        // 200.
                        double pointerSpeed = GeometryHelper.Distance(_lastPointer, pointer) / _inputState.GetZoom();
                        double minimumPointerSpeed = 1250d;
                        if (pointerSpeed < minimumPointerSpeed)
                            _velocity = new Vector33(0d, 0d, 0d);
                        else if (speed > 200d)
                            _velocity = VectorExtensions2.Scale(_velocity, 200d / speed);
                    }
                }
                // The anchor and start time are cleared even if no throw could be computed, so the
                // next press starts a fresh drag.
                _panAnchor = null;
                _panStartTime = null;
                return;
            }
            // Each frame moves 1% of the height: the Color2 view height, or the distance from the
            // camera Z to a floor from the bounds. A height of 500 gives steps of 5. Opposite keys
            // add opposite vectors and cancel out.
            if (keyboardPan) {
                ClearTargets();
                Vector32 location = _camera.GetLocation();
                Color2 orthographicCamera = _camera as Color2;
                double height;
                if (orthographicCamera != null) {
                    height = orthographicCamera.GetViewHeight();
                }
                else {
                    double floor = _converter.ToFloatX(_boundsProvider.GetMinX());
                    height = Math.Abs(location.Z - floor);
                }
                double step = height * 0.01;
                Vector33 up = _camera.GetUp();
                Vector33 down = VectorExtensions2.Scale(up, -1d);
                Vector33 side = VectorExtensions2.Cross(up, Direction3D.UnitZ());
                Vector33 otherSide = VectorExtensions2.Scale(side, -1d);
                Vector33 offset = Vector33.Zero;
                if (_inputState.Intersects(InputAction.MoveLeft))
                    offset += VectorExtensions2.Scale(down, step);
                if (_inputState.Intersects(InputAction.MoveUp))
                    offset += VectorExtensions2.Scale(side, step);
                if (_inputState.Intersects(InputAction.MoveRight))
                    offset += VectorExtensions2.Scale(up, step);
                if (_inputState.Intersects(InputAction.MoveDown))
                    offset += VectorExtensions2.Scale(otherSide, step);
                Vector32 newLocation = Clamp(location + offset);
                _mapController.SetCameraLocation(_camera, newLocation);
            }
        }
    }

    /// <summary>
    /// The step is 40 times GetZoom degrees, so GetZoom 0.05 gives 2 degrees per frame. Keyboard
    /// rotation only runs with keys enabled and the modifier held. In 2D only left and right apply,
    /// as top-view yaw.
    /// </summary>
    private void HandleKeyboardRotation() {
        double step = 40d * _inputState.GetZoom();
        if (!_keysEnabled || !_inputState.Intersects(InputAction.Modifier))
            return;
        if (IsMode2D()) {
            if (_inputState.Intersects(InputAction.MoveLeft))
                RotateTopView(Angle.FromDegrees(step));
            if (_inputState.Intersects(InputAction.MoveRight))
                RotateTopView(Angle.FromDegrees(-step));
            return;
        }
        Quaternion rotation = _camera.GetRotation();
        Quaternion? change = null;
        if (_inputState.Intersects(InputAction.MoveLeft)) {
            Triad angles = new Triad(Angle.FromDegrees(0d), Angle.FromDegrees(0d), Angle.FromDegrees(step));
            change = QuaternionMath.FromEulerAngles(angles);
            rotation = rotation.Rotate(change.Value);
        }
        if (_inputState.Intersects(InputAction.MoveRight)) {
            Triad angles = new Triad(Angle.FromDegrees(0d), Angle.FromDegrees(0d), Angle.FromDegrees(-step));
            change = QuaternionMath.FromEulerAngles(angles);
            rotation = rotation.Rotate(change.Value);
        }
        // Up and down rotate about the camera's up axis by the step. The step is capped by the
        // angle between the right vector and its horizontal projection when forward already points
        // the same way; otherwise the cap stays at 90 degrees.
        if (_inputState.Intersects(InputAction.MoveUp)) {
            Vector33 right = _camera.GetRight();
            Vector33 forward = _camera.GetForward();
            Angle limit = Angle.FromDegrees(90d);
            // A right vector with zero X and Y has no horizontal projection, so the 90 degree cap
            // is kept in that case.
            if ((right.X != 0d || right.Y != 0d) && forward.Z > 0d) {
                Direction3D flatRight = VectorExtensions2.ToUnitVector(new Vector33(right.X, right.Y, 0d));
                limit = VectorExtensions2.AngularDistance(right, flatRight);
            }
            double degrees = Math.Min(step, limit.ToDegrees());
            change = QuaternionMath.FromAxisAngle(VectorExtensions2.ToUnitVector(_camera.GetUp()), Angle.FromDegrees(degrees));
            rotation = rotation.Rotate(change.Value);
        }
        if (_inputState.Intersects(InputAction.MoveDown)) {
            Vector33 right = _camera.GetRight();
            Vector33 forward = _camera.GetForward();
            Angle limit = Angle.FromDegrees(90d);
            if ((right.X != 0d || right.Y != 0d) && forward.Z < 0d) {
                Direction3D flatRight = VectorExtensions2.ToUnitVector(new Vector33(right.X, right.Y, 0d));
                limit = VectorExtensions2.AngularDistance(right, flatRight);
            }
            double degrees = Math.Min(step, limit.ToDegrees());
            change = QuaternionMath.FromAxisAngle(VectorExtensions2.ToUnitVector(_camera.GetUp()), Angle.FromDegrees(-degrees));
            rotation = rotation.Rotate(change.Value);
        }
        // The rotation is only written, and pending targets cleared, when at least one key
        // produced a change.
        if (change.HasValue) {
            ClearTargets();
            _mapController.SetCameraRotation(_camera, rotation);
        }
    }

    /// <summary>
    /// Orbits the camera about a pivot while Rotate or RotateAlternative is held, and returns that
    /// pivot; returns null when not rotating. On release it clears the pivot and hands the marker
    /// to the visitor.
    /// </summary>
    private Vector32? HandleRotation() {
        Vector32 pointerLocation = _selectionState.GetCurrentItem();
        if (_inputState.Intersects(InputAction.Rotate) || _inputState.Intersects(InputAction.RotateAlternative)) {
            // On the first rotating frame, drift is stopped and the pointer's world point becomes
            // the pivot for the whole drag, with a marker shown there.
            if (!_isRotating) {
                _velocity = new Vector33(0d, 0d, 0d);
                _rotationPivot = pointerLocation;
                ShowPivotMarker(_rotationPivot.Value);
            }
            Vector32? pivot = _rotationPivot.HasValue ? _rotationPivot.Value : pointerLocation;
            Vector2D pointerDelta = _inputState.GetOrigin() - _lastPointer;
            // Pointer jumps of 50 or more are ignored, so a stale _lastPointer cannot spin the
            // view. A 4 pixel move in X yaws by -4 degrees.
            if (pointerDelta.GetLength() < 50d) {
                if (IsMode2D()) {
                    RotateTopView(Angle.FromDegrees(-pointerDelta.GetX()));
                }
                else {
                    Vector33 up = new Vector33(0d, 0d, 1d);
                    Vector33 down = new Vector33(0d, 0d, -1d);
                    _mapController.RotateAround(_camera, pivot.Value, up, Angle.FromDegrees(-pointerDelta.GetX()));
                    Vector33 forward = _camera.GetForward();
                    Vector33 pitchAxis;
                    // When looking within 0.5 degrees of straight down, forward × up is nearly
                    // zero, so the pitch axis is taken from right × up instead.
                    if (VectorExtensions2.IsWithinAngle(forward, down, Angle.FromDegrees(0.5)))
                        pitchAxis = VectorExtensions2.Cross(_camera.GetRight(), up);
                    else
                        pitchAxis = VectorExtensions2.Cross(forward, up);
                    double pitch = pointerDelta.GetY();
                    _mapController.RotateAround(_camera, pivot.Value, pitchAxis, Angle.FromDegrees(pitch));
                    // If the pitch tilts the right vector more than 90 degrees from world up, the
                    // same pitch is undone, keeping the camera from flipping over.
                    if ((float)VectorExtensions2.AngularDistance(_camera.GetRight(), up).ToDegrees() > 90f)
                        _mapController.RotateAround(_camera, pivot.Value, pitchAxis, Angle.FromDegrees(-pitch));
                    Quaternion rotation = QuaternionMath.Normalize(_camera.GetRotation());
                    _mapController.SetCameraRotation(_camera, rotation);
                }
                ClearTargets();
            }
            _isRotating = true;
            return pivot;
        }
        if (_isRotating) {
            _rotationPivot = null;
            if (_pivotMarker != null)
                _visitor.Visit(_pivotMarker);
        }
        _isRotating = false;
        return null;
    }

    /// <summary>
    /// Casts a camera ray through the transformed screen point onto the horizontal plane at the
    /// given height. It returns null if no ray can be built, and whatever FindOrigin yields
    /// otherwise.
    /// </summary>
    private Vector32? PickOnPlane(double height, Point2D screenPoint) {
        Point2D viewPoint = _inputState.Transform(screenPoint);
        Measurement2? ray = _camera.CreateRay(viewPoint);
        if (!ray.HasValue)
            return null;
        Facet plane = new Facet(new Vector32(0d, 0d, height), Direction3D.UnitZ());
        return ray.Value.FindOrigin(plane);
    }

    /// <summary>
    /// Also zeroes _velocity, so any manual navigation stops both pending animations and the
    /// inertial drift.
    /// </summary>
    private void ClearTargets() {
        _targetRotation = null;
        _targetViewHeight = null;
        _targetLocation = null;
        _velocity = new Vector33(0d, 0d, 0d);
    }

    /// <summary>
    /// Adds the angle to the current third Euler angle and applies the levelled result at once,
    /// without smoothing.
    /// </summary>
    private void RotateTopView(Angle angle) {
        Quaternion rotation = _camera.GetRotation();
        Angle yaw = rotation.ToEulerAngles().Third + angle;
        Quaternion target = LevelRotation(QuaternionMath.FromEulerAngles(new Triad(Angle.FromDegrees(-90d), Angle.FromDegrees(0d), yaw)));
        _mapController.SetCameraRotation(_camera, target);
    }

    /// <summary>
    /// Steps start at the scroll level, and the zoom keys add or subtract one. Only the sign of
    /// steps matters to the distance moved.
    /// </summary>
    private void HandleZoom() {
        int steps = _inputState.GetLevel();
        bool fromKeys = false;
        if (_inputState.Intersects(InputAction.ZoomIn)) {
            steps++;
            fromKeys = true;
        }
        if (_inputState.Intersects(InputAction.ZoomOut)) {
            steps--;
            fromKeys = true;
        }
        // Vertical zoom moves straight toward or away from the ground point below the camera.
        if (_inputState.Intersects(InputAction.ZoomVertical)) {
            if (steps == 0)
                return;
            _velocity = new Vector33(0d, 0d, 0d);
            if (IsMode2D()) {
                ZoomOrthographic(null, steps > 0);
                return;
            }
            Vector32 location = _camera.GetLocation();
            double groundLevel = _selectionState.GetZoomLevel();
            Vector32 groundPoint = new Vector32(location.X, location.Y, groundLevel);
            Vector33 toGround = GeometryHelper.VectorBetween(location, groundPoint);
            double distance = toGround.Length;
            double factor = fromKeys ? 0.1 : 0.2;
            // Zooming out by factor/(1-factor) undoes a zoom in. At distance 100 and factor 0.2,
            // zooming in moves 20 to reach 80; zooming out from 80 moves 80 * 0.25 = 20, back to
            // 100.
            double amount = steps > 0 ? distance * factor : -(distance * (factor / (1d - factor)));
            Direction3D? direction = VectorExtensions2.TryToUnitVector(toGround);
            if (direction.HasValue) {
                Vector33 offset = VectorExtensions2.Scale(direction.Value, amount);
                SetTargetLocation(location + offset);
            }
        }
        else {
            // Normal zoom needs a selected point under the pointer; without one the input is
            // ignored. In 2D the cursor-anchored zoom also needs an origin point.
            Vector32? selected = _selectionState.GetSelectedItem();
            if (steps == 0 || !selected.HasValue)
                return;
            _velocity = new Vector33(0d, 0d, 0d);
            if (IsMode2D()) {
                if (_selectionState.GetOriginPoint().HasValue)
                    ZoomOrthographic(_selectionState.GetCursorPosition(), steps > 0);
                return;
            }
            Vector32 location = _camera.GetLocation();
            Vector33 direction;
            double factor;
            double distance;
            // Keys zoom along the camera's forward vector by 20% of the height above ground level.
            // The wheel zooms toward the selected point by 40% of the distance to it.
            if (fromKeys) {
                double groundLevel = _selectionState.GetZoomLevel();
                direction = _camera.GetForward();
                factor = 0.2;
                distance = location.Z - groundLevel;
            }
            else {
                direction = GeometryHelper.VectorBetween(location, selected.Value);
                factor = 0.4;
                distance = direction.Length;
            }
            double amount = steps > 0 ? distance * factor : -(distance * (factor / (1d - factor)));
            // Zooming in moves along the unit direction. Zooming out scales the camera's forward
            // vector by the negative amount, so it backs away along the view line rather than away
            // from the point.
            Vector33 offset = amount > 0d
                ? VectorExtensions2.Scale(VectorExtensions2.ToUnitVector(direction), amount)
                : VectorExtensions2.Scale(_camera.GetForward(), amount);
            SetTargetLocation(location + offset);
        }
    }

    /// <summary>
    /// When enabled and the input reports IsReady, targets 70% of the way to the selected point. A
    /// camera at 0 with the point at 100 targets 70. In 2D it does a cursor-anchored zoom in
    /// instead.
    /// </summary>
    private void HandleAutoZoom() {
        if (!_autoZoomEnabled || !_inputState.IsReady())
            return;
        Vector32? selected = _selectionState.GetSelectedItem();
        if (!selected.HasValue)
            return;
        if (IsMode2D()) {
            ZoomOrthographic(_selectionState.GetCursorPosition(), true);
            return;
        }
        Vector32 location = _camera.GetLocation();
        Vector33 offset = VectorExtensions2.Scale(selected.Value - location, 0.7);
        SetTargetLocation(location + offset);
    }

    /// <summary>
    /// Requires a Color2 camera; callers only reach it in 2D. Zoom in multiplies the view height by
    /// 0.6 and zoom out by 1.6, with a floor of 1, so 10 becomes 6 or 16. Zoom out always grows the
    /// height by at least 0.2.
    /// </summary>
    private void ZoomOrthographic(Point2D? anchor, bool zoomIn) {
        Color2 orthographicCamera = _camera as Color2;
        float viewHeight = orthographicCamera.GetViewHeight();
        float newHeight = zoomIn ? viewHeight * 0.6f : viewHeight * 1.6f;
        newHeight = Math.Max(1f, newHeight);
        float change = newHeight - viewHeight;
        if (!zoomIn)
            change = Math.Max(0.2f, change);
        newHeight = viewHeight + change;
        _targetViewHeight = newHeight;
        // When zooming in toward an anchor, an anchor of (0.5, 0.5) gives no shift. With view
        // height 10 becoming 6, the ratio is 0.4; an anchor X of 0.75 on a view size X of 20
        // shifts the camera 5 * 0.4 = 2 units along up.
        if (zoomIn && anchor.HasValue) {
            Vector2D viewSize = orthographicCamera.GetViewSize();
            double upOffset = viewSize.GetX() * (anchor.Value.X - 0.5);
            double rightOffset = viewSize.GetY() * (anchor.Value.Y - 0.5);
            Vector33 upShift = VectorExtensions2.Scale(orthographicCamera.GetUp(), upOffset);
            Vector33 rightShift = VectorExtensions2.Scale(orthographicCamera.GetRight(), rightOffset);
            Vector33 offset = VectorExtensions2.Scale(upShift + rightShift, Math.Abs(change) / viewHeight);
            Vector32 location = orthographicCamera.GetLocation();
            SetTargetLocation(location + offset);
        }
    }

    /// <summary>
    /// A null rotation clears the target. In 2D every target is levelled to look straight down.
    /// Modes other than 2D and 3D throw.
    /// </summary>
    private void SetTargetRotation(Quaternion? rotation) {
        if (!rotation.HasValue) {
            _targetRotation = null;
            return;
        }
        switch (_viewportMode) {
            case ViewportMode.Mode3D:
                _targetRotation = rotation;
                break;
            case ViewportMode.Mode2D:
                _targetRotation = LevelRotation(rotation.Value);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// In 2D the Z is replaced by the fixed top-view height, because height there is expressed by
    /// the view height instead. Every target is clamped.
    /// </summary>
    private void SetTargetLocation(Vector32? location) {
        if (!location.HasValue) {
            _targetLocation = null;
            return;
        }
        switch (_viewportMode) {
            case ViewportMode.Mode3D:
                _targetLocation = Clamp(location.Value);
                break;
            case ViewportMode.Mode2D:
                double height = GetTopViewHeight();
                Vector32 topLocation = new Vector32(location.Value.X, location.Value.Y, height);
                _targetLocation = Clamp(topLocation);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Each pending target moves a blend fraction of the remaining gap per frame, then snaps and
    /// clears once within 0.01. With GetZoom 0.05 the blend is 0.25, so a 100 unit gap becomes 75,
    /// then 56.25. A GetZoom of 0.2 or more gives a blend of 1 and an instant jump.
    /// </summary>
    private void ApplySmoothing() {
        double blend = Math.Min(1d, 5d * _inputState.GetZoom());
        if (_targetViewHeight.HasValue) {
            // The Color2 cast relies on view-height targets being set only for a Color2 camera and
            // being cleared when the mode switches.
            Color2 orthographicCamera = _camera as Color2;
            float currentHeight = orthographicCamera.GetViewHeight();
            float height = (float)(_targetViewHeight.Value * blend + currentHeight * (1d - blend));
            if (Math.Abs(height - _targetViewHeight.Value) < 0.01) {
                height = _targetViewHeight.Value;
                _targetViewHeight = null;
            }
            _mapController.SetViewHeight(orthographicCamera, height);
        }
        if (_targetLocation.HasValue) {
            Vector32 current = _camera.GetLocation();
            Vector33 step = VectorExtensions2.Scale(GeometryHelper.VectorBetween(current, _targetLocation.Value), blend);
            Vector32 location = Clamp(current + step);
            if (GeometryHelper.Distance(location, _targetLocation.Value) < 0.01) {
                location = _targetLocation.Value;
                _targetLocation = null;
            }
            _mapController.SetCameraLocation(_camera, location);
        }
        if (_targetRotation.HasValue) {
            Quaternion target = _targetRotation.Value;
            Quaternion current = _camera.GetRotation();
            Quaternion rotation = _mapController.Slerp(current, target, blend);
            if (rotation.IsApproximatelyEqual(_targetRotation.Value, 0.01)) {
                rotation = _targetRotation.Value;
                _targetRotation = null;
            }
            _mapController.SetCameraRotation(_camera, rotation);
        }
    }

    /// <summary>
    /// Moves by _velocity times GetZoom each frame. This method does not reduce _velocity; the
    /// places listed at the field reset it.
    /// </summary>
    private void ApplyVelocity() {
        Vector33 offset = VectorExtensions2.Scale(_velocity, _inputState.GetZoom());
        if (offset != Vector33.Zero) {
            Vector32 location = Clamp(_camera.GetLocation() + offset);
            _mapController.SetCameraLocation(_camera, location);
        }
    }

    /// <summary>
    /// In 3D when not busy, lifts the camera to at least 1 unit above ground level; ground 20 and Z
    /// 18 give Z 21. It then re-aims at lookAt, the flight selection or the rotation pivot, if one
    /// was given.
    /// </summary>
    private void KeepAboveGround(Vector32? lookAt) {
        if (!IsMode3D() || _isBusy)
            return;
        double groundLevel = _selectionState.GetZoomLevel();
        Vector32 location = _camera.GetLocation();
        double minimumHeight = groundLevel + 1d;
        if (location.Z < minimumHeight) {
            Vector32 raised = new Vector32(location.X, location.Y, minimumHeight);
            _mapController.SetCameraLocation(_camera, raised);
            if (lookAt.HasValue)
                _mapController.LookAt(_camera, lookAt.Value);
        }
    }

    /// <summary>
    /// Hands any previous marker to the visitor, then sizes the new one: 10 pixels' worth of Color2
    /// units in 2D, or 1% of the camera-to-pivot distance in 3D, so 300 units away gives 3.
    /// </summary>
    private void ShowPivotMarker(Vector32 pivot) {
        if (_pivotMarker != null)
            _visitor.Visit(_pivotMarker);
        float size;
        if (IsMode2D()) {
            size = ((Color2)_camera).GetUnitsPerPixel() * 10f;
        }
        else {
            Vector32 location = _camera.GetLocation();
            size = (float)(0.01 * GeometryHelper.Distance(location, pivot));
        }
        _pivotMarker = _gizmoFactory.CreateMarker(pivot, Quaternion.Default2, new Vector33(size, size, size), _markerDocument);
    }

    /// <summary>
    /// Fixed Z for top views: the converted value from GetCellSize plus 0.1. SetViewportMode and
    /// SetTargetLocation both place the 2D camera there.
    /// </summary>
    private double GetTopViewHeight() {
        double maximumZ = _boundsProvider.GetCellSize();
        return _converter.ToFloatX(maximumZ) + 0.1;
    }
}
