/*
 * Binds viewport input streams to a GridLayerTarget. The constructor subscribes to each observable
 * once. Button and key presses are forwarded as add or remove calls for InputAction sources.
 * Focus, deactivation and capture events are forwarded as Activate or Deactivate. Pointer, wheel,
 * coordinate and size updates are passed to the target's setters. Key presses and releases both go
 * through GetKeyboardAction, so only mapped keys reach the target.
 */
using System;
using System.Windows.Input;
using DorveTo.Core.WPF.View.View.Viewport3D;

internal sealed class ViewportInputBinder
{
    /// <summary>
    /// The single target that every subscription forwards to; it is assigned before any Subscribe
    /// call, so a callback never sees it null.
    /// </summary>
    private readonly GridLayerTarget _mInputEventNotificationContext;

    public ViewportInputBinder(GridLayerTarget context, IViewPort3DInputObservables viewportInputObservables)
    {
        _mInputEventNotificationContext = context;

        // For each mouse button, down adds and up removes the same source, so the source is
        // present only while the button is held.
        viewportInputObservables.LeftMouseButtonDownObservable.Subscribe(__ => _mInputEventNotificationContext.AddSource(InputAction.LeftButton));
        viewportInputObservables.LeftMouseButtonUpObservable.Subscribe(__ => _mInputEventNotificationContext.RemoveSource(InputAction.LeftButton));
        viewportInputObservables.RightMouseButtonDownObservable.Subscribe(__ => _mInputEventNotificationContext.AddSource(InputAction.RightButton));
        viewportInputObservables.RightMouseButtonUpObservable.Subscribe(__ => _mInputEventNotificationContext.RemoveSource(InputAction.RightButton));
        viewportInputObservables.MiddleMouseButtonDownObservable.Subscribe(__ =>_mInputEventNotificationContext.AddSource(InputAction.MiddleButton));
        viewportInputObservables.MiddleMouseButtonUpObservable.Subscribe(__ =>_mInputEventNotificationContext.RemoveSource(InputAction.MiddleButton));

        // Application deactivation and loss of keyboard focus both call Activate, while losing
        // mouse capture calls Deactivate.
        viewportInputObservables.ApplicationDeactivatedObservable.Subscribe(__ => _mInputEventNotificationContext.Activate());
        viewportInputObservables.LostKeyboardFocusObservable.Subscribe(__ => _mInputEventNotificationContext.Activate());
        viewportInputObservables.LostMouseCaptureObservable.Subscribe(__ => _mInputEventNotificationContext.Deactivate());

        // Passed as a method group, so each emitted value goes straight to SetVisible.
        viewportInputObservables.MouseDirectlyOverObservable.Subscribe(_mInputEventNotificationContext.SetVisible);

        // Releasing a key removes its mapped source; keys with no mapping are ignored.
        viewportInputObservables.KeyUpObservable.Subscribe
        (
            key =>
            {
                var action = GetKeyboardAction(key);

                if (action != null)
                {
                    _mInputEventNotificationContext.RemoveSource(action.Value);
                }
            }
        );

        viewportInputObservables.KeyDownObservable.Subscribe(NotifyKeyDown);
        viewportInputObservables.MouseWheelDeltaObservable.Subscribe(_mInputEventNotificationContext.SetZoomLevel);
        viewportInputObservables.ScreenCoordinatesObservable.Subscribe(_mInputEventNotificationContext.SetOverlayParams);
        // The size value is split into its X and Y parts for SetOffset.
        viewportInputObservables.ViewportSizeObservable.Subscribe(dims => _mInputEventNotificationContext.SetOffset(dims.X, dims.Y));
    }

    /// <summary>
    /// Maps a key to an InputAction, or to null when there is no mapping. Numpad and main-row plus
    /// and minus share one action each, as do left and right Shift and Ctrl. For example, both
    /// Key.OemPlus and Key.Add give Plus.
    /// </summary>
    private static InputAction? GetKeyboardAction(Key key)
    {
        switch (key)
        {
            case Key.R:
                return InputAction.R;
            case Key.Left:
                return InputAction.Left;
            case Key.Right:
                return InputAction.Right;
            case Key.Up:
                return InputAction.Up;
            case Key.Down:
                return InputAction.Down;
            case Key.Add:
            case Key.OemPlus:
                return InputAction.Plus;
            case Key.Subtract:
            case Key.OemMinus:
                return InputAction.Minus;
            case Key.LeftShift:
            case Key.RightShift:
                return InputAction.Shift;
            case Key.LeftCtrl:
            case Key.RightCtrl:
                return InputAction.Ctrl;
        }

        return null;
    }

    /// <summary>
    /// Uses the same mapping as the key-up handler, so a press and its release resolve to the same
    /// source.
    /// </summary>
    private void NotifyKeyDown(Key key)
    {
        var action = GetKeyboardAction(key);

        if (action != null)
        {
            _mInputEventNotificationContext.AddSource(action.Value);
        }
    }
}
