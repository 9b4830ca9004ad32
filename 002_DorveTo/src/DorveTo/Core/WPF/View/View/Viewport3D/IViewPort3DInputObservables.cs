using System;
using System.Windows.Input;
using DorveTo.Core.Common.Toolkit.Observable;

namespace DorveTo.Core.WPF.View.View.Viewport3D
{
    /// <summary>
    /// The 3D viewport's input as streams: mouse buttons, keys, wheel, cursor position, viewport
    /// size and the focus, capture and activation losses that end an interaction.
    /// </summary>
    internal interface IViewPort3DInputObservables
    {
        IObservable<ObservableBoolean> LeftMouseButtonDownObservable { get; }

        IObservable<ObservableBoolean> LeftMouseButtonUpObservable { get; }

        IObservable<ObservableBoolean> RightMouseButtonDownObservable { get; }

        IObservable<ObservableBoolean> RightMouseButtonUpObservable { get; }

        IObservable<ObservableBoolean> MiddleMouseButtonDownObservable { get; }

        IObservable<ObservableBoolean> MiddleMouseButtonUpObservable { get; }

        IObservable<Key> KeyUpObservable { get; }

        IObservable<Key> KeyDownObservable { get; }

        IObservable<int> MouseWheelDeltaObservable { get; }

        IObservable<Point2D> ScreenCoordinatesObservable { get; }

        IObservable<Vector2D> ViewportSizeObservable { get; }

        IObservable<ObservableBoolean> ApplicationDeactivatedObservable { get; }

        IObservable<ObservableBoolean> LostKeyboardFocusObservable { get; }

        IObservable<ObservableBoolean> LostMouseCaptureObservable { get; }

        IObservable<bool> MouseDirectlyOverObservable { get; }
    }
}
