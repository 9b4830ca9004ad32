/*
 * Each ResetSetting call reads the selection modifier and primary button through the camera. The
 * first call that sees both stores a drag start at the clamped pointer. Once more than 50 ms have
 * passed, each call builds a rectangle from that start to the current pointer. When Overlaps
 * reports the button, the rectangle becomes the selection that GetSettingValue returns, and the
 * drag ends. A gizmo is created, resized or removed so that it follows the rectangle.
 */
using System;

/// <summary>
/// Lets the user drag a rectangle over the view while the selection modifier is held,
/// and shows that rectangle as a gizmo while dragging.
/// </summary>
internal sealed class RectangleSelectionTool : IToggleSetting
{
    /// <summary>
    /// If the button is reported through Overlaps within 50 ms of the press, no rectangle has been
    /// built yet, so a null selection is published.
    /// </summary>
    private static readonly TimeSpan DragDelay = TimeSpan.FromMilliseconds(50d);

    private readonly ICameraState _camera;
    private readonly GizmoFactory _gizmoFactory;
    private readonly IStyleWriter2 _styleWriter;
    private readonly IVisitor _remover;
    private Rectangle2 _currentRectangle;
    private Rectangle2 _selection;
    private DateTime _dragStartTime;
    /// <summary>
    /// Null while no drag is in progress. It persists across calls for as long as the modifier
    /// stays held.
    /// </summary>
    private Point2D? _dragStart;
    private Dimension _gizmo;
    private bool _enabled = true;

    public RectangleSelectionTool(ICameraState camera, GizmoFactory gizmoFactory, IStyleWriter2 styleWriter, IVisitor remover)
    {
        _camera = camera;
        _gizmoFactory = gizmoFactory;
        _styleWriter = styleWriter;
        _remover = remover;
    }

    Rectangle2 IToggleSetting.GetSettingValue()
    {
        return _selection;
    }

    bool IToggleSetting.IsSettingEnabled()
    {
        return _enabled
            && _camera.Intersects(InputAction.SelectionModifier)
            && _camera.Intersects(InputAction.PrimaryButton);
    }

    void IToggleSetting.ResetSetting()
    {
        // The selection is cleared at the start of every call, so a finished rectangle is visible
        // only until the next call.
        _selection = null;
        Rectangle2 rectangle = null;

        // Releasing the modifier or disabling the tool abandons any drag in progress.
        if (!_enabled || !_camera.Intersects(InputAction.SelectionModifier))
        {
            _dragStart = null;
        }

        if (_enabled)
        {
            Point2D position = GetClampedPointerPosition();

            if (_camera.Intersects(InputAction.SelectionModifier))
            {
                // The HasValue check keeps the first press point as the anchor for the whole drag.
                if (_camera.Intersects(InputAction.PrimaryButton) && !_dragStart.HasValue)
                {
                    _dragStartTime = DateTime.Now;
                    _dragStart = position;
                }

                if (_dragStart.HasValue)
                {
                    if (_camera.Intersects(InputAction.PrimaryButton) || _camera.Overlaps(InputAction.PrimaryButton))
                    {
                        if (DateTime.Now - _dragStartTime > DragDelay)
                        {
                            // Taking the min and max per axis normalises the corners. For example,
                            // a start of (0.2, 0.7) and a pointer at (0.5, 0.3) give minimum (0.2,
                            // 0.3) and maximum (0.5, 0.7).
                            double minX = Math.Min(position.X, _dragStart.Value.X);
                            double minY = Math.Min(position.Y, _dragStart.Value.Y);
                            double maxX = Math.Max(position.X, _dragStart.Value.X);
                            double maxY = Math.Max(position.Y, _dragStart.Value.Y);
                            rectangle = new Rectangle2(minX, minY, maxX, maxY);
                        }

                        if (_camera.Overlaps(InputAction.PrimaryButton))
                        {
                            // Clearing the local rectangle makes the check below remove the gizmo
                            // in the same call that publishes the selection.
                            _selection = rectangle;
                            rectangle = null;
                            _dragStart = null;
                        }
                    }
                }
            }
        }

        // This is a reference comparison, so each newly built rectangle updates the gizmo while
        // dragging. When both are null, nothing happens.
        if (rectangle != _currentRectangle)
        {
            _currentRectangle = rectangle;

            if (rectangle == null)
            {
                if (_gizmo != null)
                {
                    _remover.Visit(_gizmo);
                    _gizmo = null;
                }
            }
            else if (_gizmo == null)
            {
                // Semi-transparent green: alpha 100 with full green.
                _gizmo = _gizmoFactory.CreateRectangle(
                    new Point2D(rectangle.GetMinX(), rectangle.GetMinY()),
                    new Point2D(rectangle.GetMaxX(), rectangle.GetMaxY()),
                    DorveTo.Core.Common.Toolkit.Color.Color.FromArgb(100, 0, 255, 0),
                    true);
            }
            else
            {
                _styleWriter.SetDimension(
                    _gizmo,
                    new Point2D(rectangle.GetMinX(), rectangle.GetMinY()),
                    new Point2D(rectangle.GetMaxX(), rectangle.GetMaxY()));
            }
        }
    }

    void IToggleSetting.SetSettingEnabled(bool enabled)
    {
        // The change takes effect on the next ResetSetting call, which then drops the drag and
        // removes any gizmo.
        _enabled = enabled;
    }

    private Point2D GetClampedPointerPosition()
    {
        // Clamping each axis to 0..1 pins the rectangle to the view's edge when the pointer is
        // outside it.
        Point2D position = _camera.Transform(_camera.GetOrigin());
        double x = Math.Min(1d, Math.Max(0d, position.X));
        double y = Math.Min(1d, Math.Max(0d, position.Y));
        return new Point2D(x, y);
    }
}
