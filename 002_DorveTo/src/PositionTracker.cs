using System.Diagnostics;
using System.Runtime.CompilerServices;

/// <summary>
/// The viewport's input state, read once per tick. ViewportInputBinder feeds it the pointer (in
/// pixels, bottom-left origin), the viewport size, the wheel, the held buttons and keys and whether
/// the pointer is over the viewport; Start begins a tick, and the camera, the selection tool and
/// the status monitor then read what happened since the previous one.
/// </summary>
internal sealed class PositionTracker : ICameraState, IStartable3, GridLayerTarget
{
    /// <summary>The wheel reports 120 per notch.</summary>
    private const int WheelDeltaPerStep = 120;

    private readonly object _sync = new object();
    private readonly Stopwatch _clock = Stopwatch.StartNew();

    // Gathered from the input events between two ticks.
    private InputAction _held;
    private InputAction _pressed;
    private InputAction _released;
    private int _wheelDelta;
    private bool _inputLost;
    private bool _doubleClicked;
    private long _lastPrimaryPress = -1;
    private Point2D _pointer;
    private Vector2D _size;
    private bool _pointerOver;

    // What the current tick reads.
    private InputAction _tickHeld;
    private InputAction _tickPressed;
    private InputAction _tickReleased;
    private int _tickLevel;
    private bool _tickInputLost;
    private bool _tickDoubleClicked;
    private Point2D _tickPointer;
    private Point2D _previousPointer;
    private double _tickSeconds;
    private long _lastTick;

    void IStartable3.Start()
    {
        lock (_sync)
        {
            long now = _clock.ElapsedTicks;
            _tickSeconds = (double)(now - _lastTick) / Stopwatch.Frequency;
            _lastTick = now;

            _tickHeld = _held;
            _tickPressed = _pressed;
            _tickReleased = _released;
            _tickLevel = _wheelDelta / WheelDeltaPerStep;
            _wheelDelta %= WheelDeltaPerStep;
            _tickInputLost = _inputLost;
            _tickDoubleClicked = _doubleClicked;
            _previousPointer = _tickPointer;
            _tickPointer = _pointer;

            _pressed = InputAction.None;
            _released = InputAction.None;
            _inputLost = false;
            _doubleClicked = false;
        }
    }

    // ---- fed by ViewportInputBinder ----

    void GridLayerTarget.SetOverlayParams(Point2D origin)
    {
        lock (_sync)
            _pointer = origin;
    }

    void GridLayerTarget.SetOffset(double x, double y)
    {
        lock (_sync)
            _size = new Vector2D(x, y);
    }

    void GridLayerTarget.SetZoomLevel(int level)
    {
        lock (_sync)
            _wheelDelta += level;
    }

    void GridLayerTarget.AddSource(InputAction source)
    {
        lock (_sync)
        {
            // A key held down repeats its key-down; only the first one is a press.
            if ((_held & source) == source)
                return;
            _held |= source;
            _pressed |= source;
            if (source == InputAction.PrimaryButton)
            {
                long now = _clock.ElapsedMilliseconds;
                bool second = _lastPrimaryPress >= 0 && now - _lastPrimaryPress <= DoubleClickTime();
                _doubleClicked |= second;
                _lastPrimaryPress = second ? -1 : now;
            }
        }
    }

    /// <summary>The system's double-click time in milliseconds.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static long DoubleClickTime() => System.Windows.Forms.SystemInformation.DoubleClickTime;

    void GridLayerTarget.RemoveSource(InputAction source)
    {
        lock (_sync)
        {
            if ((_held & source) == InputAction.None)
                return;
            _held &= ~source;
            _released |= source;
        }
    }

    /// <summary>
    /// The application or the viewport lost the keyboard: key-ups and button-ups no longer arrive,
    /// so everything held is released.
    /// </summary>
    void GridLayerTarget.Activate()
    {
        lock (_sync)
            ReleaseHeld(~InputAction.None);
    }

    /// <summary>The viewport lost the mouse capture: the held buttons are released.</summary>
    void GridLayerTarget.Deactivate()
    {
        lock (_sync)
            ReleaseHeld(InputAction.LeftButton | InputAction.RightButton | InputAction.MiddleButton);
    }

    void GridLayerTarget.SetVisible(bool visible)
    {
        lock (_sync)
            _pointerOver = visible;
    }

    private void ReleaseHeld(InputAction which)
    {
        InputAction lost = _held & which;
        _held &= ~which;
        _released |= lost;
        _inputLost |= lost != InputAction.None;
    }

    // ---- read by the tick's consumers ----

    /// <summary>Seconds since the previous tick.</summary>
    double ICameraState.GetZoom()
    {
        lock (_sync)
            return _tickSeconds;
    }

    /// <summary>Wheel notches turned since the previous tick, forward positive.</summary>
    int ICameraState.GetLevel()
    {
        lock (_sync)
            return _tickLevel;
    }

    /// <summary>Held input was cut off (focus or capture lost) since the previous tick.</summary>
    bool ICameraState.IsLocked()
    {
        lock (_sync)
            return _tickInputLost;
    }

    /// <summary>The primary button was double-clicked since the previous tick.</summary>
    bool ICameraState.IsReady()
    {
        lock (_sync)
            return _tickDoubleClicked;
    }

    /// <summary>The pointer, in pixels from the viewport's bottom-left corner.</summary>
    Point2D ICameraState.GetOrigin()
    {
        lock (_sync)
            return _tickPointer;
    }

    /// <summary>The pointer's move since the previous tick, in pixels.</summary>
    Vector2D ICameraState.GetDirection()
    {
        lock (_sync)
            return _tickPointer - _previousPointer;
    }

    Point2D ICameraState.GetCenter()
    {
        lock (_sync)
            return new Point2D(_size.X / 2d, _size.Y / 2d);
    }

    /// <summary>The pointer is over the viewport.</summary>
    bool ICameraState.IsEnabled()
    {
        lock (_sync)
            return _pointerOver;
    }

    /// <summary>The pointer is over the viewport.</summary>
    bool ICameraState.IsSelected()
    {
        lock (_sync)
            return _pointerOver;
    }

    /// <summary>
    /// A viewport point in pixels as the cameras take it: 0 to 1 across the view, 0.5 the centre.
    /// </summary>
    Point2D ICameraState.Transform(Point2D point)
    {
        lock (_sync)
        {
            if (_size.X <= 0d || _size.Y <= 0d)
                return point;
            return new Point2D(point.X / _size.X, point.Y / _size.Y);
        }
    }

    /// <summary>Pressed since the previous tick.</summary>
    bool ICameraState.Contains(InputAction action)
    {
        lock (_sync)
            return (_tickPressed & action) != InputAction.None;
    }

    /// <summary>Released since the previous tick.</summary>
    bool ICameraState.Overlaps(InputAction action)
    {
        lock (_sync)
            return (_tickReleased & action) != InputAction.None;
    }

    /// <summary>Held during this tick.</summary>
    bool ICameraState.Intersects(InputAction action)
    {
        lock (_sync)
            return (_tickHeld & action) != InputAction.None;
    }
}
