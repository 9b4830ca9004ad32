/*
 * Turns WPF input on the host panel around a caller-supplied render surface into Rx streams
 * exposed through IViewPort3DInputObservables. Mouse buttons, wheel, size changes, focus and
 * capture loss, and application deactivation are wrapped events, while keys go through subjects
 * fed both by the key handlers and by GiveFullFocus. The cursor position is polled on a timer and
 * converted to control coordinates with a bottom-left origin. That polling is gated by three
 * flags: the application being active, the Loaded event having fired, and SetWindowContentRendered
 * having been called, so no coordinates flow until all three hold.
 */
using DorveTo.Core.Common.Toolkit;
using DorveTo.Core.Common.Toolkit.Observable;
using DorveTo.Core.Common.Toolkit.Enum;
using DorveTo.Core.WPF.ViewModel;
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using App.Views;

namespace DorveTo.Core.WPF.View.View.Viewport3D
{
	/// <summary>
	/// Interaction logic for Viewport3D.xaml
	/// </summary>
	public partial class Viewport3D : IViewPort3DInputObservables
	{
		/// <summary>
		/// The render surface is added as a child of the host and cleared by Unload.
		/// </summary>
		private readonly IViewportSettings _viewPortRenderImage;

		private readonly IObservable<ObservableBoolean> _leftMouseButtonDownObservable;
		private readonly IObservable<ObservableBoolean> _leftMouseButtonUpObservable;
		private readonly IObservable<ObservableBoolean> _rightMouseButtonDownObservable;
		private readonly IObservable<ObservableBoolean> _rightMouseButtonUpObservable;
		private readonly IObservable<ObservableBoolean> _middleMouseButtonDownObservable;
		private readonly IObservable<ObservableBoolean> _middleMouseButtonUpObservable;
		private readonly IObservable<int> _mouseWheelDeltaObservable;
		private readonly IObservable<Point2D> _screenCoordinatesObservable;
		private readonly IObservable<Vector2D> _viewportSizeObservable;
		private readonly IObservable<Key> _keyUpObservable;
		private readonly IObservable<Key> _keyDownObservable;
		private readonly IObservable<ObservableBoolean> _applicationDeactivatedObservable;
		private readonly IObservable<ObservableBoolean> _lostKeyboardFocusObservable;
		private readonly IObservable<ObservableBoolean> _lostMouseCaptureObservable;
		private readonly IObservable<bool> _mouseDirectlyOverObservable;

		/// <summary>
		/// Read once at construction, so a later change of the system setting is not picked up.
		/// When set, the tooltip's horizontal offset also includes its border width.
		/// </summary>
		private readonly bool _menuDropAlignment;

		/// <summary>
		/// These are subjects rather than wrapped events, so GiveFullFocus can inject key-downs
		/// alongside the real key handlers, and all subscribers share one stream.
		/// </summary>
		private readonly ISubject<Key> _keyDownEmitter = new Subject<Key>();
		private readonly ISubject<Key> _keyUpEmitter = new Subject<Key>();


		/// <summary>
		/// The ctor.
		/// </summary>
		/// <param Name="viewPortRenderImage"></param>
		/// <param Name="viewPort3DViewModel"></param>
		public Viewport3D(IViewportSettings viewPortRenderImage, Viewport3DViewModel viewPort3DViewModel)
		{
			_menuDropAlignment = SystemParameters.MenuDropAlignment;

			_viewPortRenderImage = viewPortRenderImage;

			InitializeComponent();

			DataContext = viewPort3DViewModel;

			// The cast throws InvalidCastException unless the render surface is a UIElement.
			OpenTkControlHost.Children.Add((UIElement)viewPortRenderImage);

			// Capturing on press keeps MouseMove and MouseLeftButtonUp arriving while the cursor
			// drags outside the host. Losing that capture mid-drag is reported by the
			// LostMouseCapture stream below.
			OpenTkControlHost.MouseLeftButtonDown += (sender, args) => OpenTkControlHost.CaptureMouse();
			OpenTkControlHost.MouseLeftButtonUp += (sender, args) => OpenTkControlHost.ReleaseMouseCapture();
			OpenTkControlHost.MouseMove += (sender, args) =>
			{
				// The position is taken relative to this control, not to the host panel.
				var currentPosition = args.GetPosition(this);

				if (_menuDropAlignment)
				{
					// Example: with X = 200 and a border 120 wide, the offset is 200 + 120 + 15 =
					// 335, while the other branch gives 215.
					Tooltip.HorizontalOffset = currentPosition.X + ((Border)Tooltip.Child).ActualWidth + 15;
				}
				else
				{
					Tooltip.HorizontalOffset = currentPosition.X + 15;
				}

				Tooltip.VerticalOffset = currentPosition.Y + 15;

				viewPort3DViewModel.ViewportTooltipViewModel.HandleMouseInput();
			};
			OpenTkControlHost.MouseWheel += (sender, args) =>
			{
				viewPort3DViewModel.ViewportTooltipViewModel.HandleMouseInput();
			};
			OpenTkControlHost.MouseDown += (sender, args) =>
			{
				viewPort3DViewModel.ViewportTooltipViewModel.HandleMouseInput();
			};

			// FromEventPattern attaches a handler per subscription and detaches it on dispose, so
			// nothing flows until someone subscribes.
			_leftMouseButtonDownObservable = Observable
				.FromEventPattern<MouseButtonEventHandler, MouseButtonEventArgs>(handler => OpenTkControlHost.MouseLeftButtonDown += handler, handler => OpenTkControlHost.MouseLeftButtonDown -= handler)
				.Where(m => m.EventArgs.ButtonState == MouseButtonState.Pressed)
				.Select(m => ObservableBoolean.Changed);

			_leftMouseButtonUpObservable = Observable
				.FromEventPattern<MouseButtonEventHandler, MouseButtonEventArgs>(handler => OpenTkControlHost.MouseLeftButtonUp += handler, handler => OpenTkControlHost.MouseLeftButtonUp -= handler)
				.Select(m => ObservableBoolean.Changed);

			_rightMouseButtonDownObservable = Observable
				.FromEventPattern<MouseButtonEventHandler, MouseButtonEventArgs>(handler => OpenTkControlHost.MouseRightButtonDown += handler, handler => OpenTkControlHost.MouseRightButtonDown -= handler)
				.Where(m => m.EventArgs.ButtonState == MouseButtonState.Pressed)
				.Select(m => ObservableBoolean.Changed);

			_rightMouseButtonUpObservable = Observable
				.FromEventPattern<MouseButtonEventHandler, MouseButtonEventArgs>(handler => OpenTkControlHost.MouseRightButtonUp += handler, handler => OpenTkControlHost.MouseRightButtonUp -= handler)
				.Select(m => ObservableBoolean.Changed);

			// There are no dedicated middle-button events, so the general MouseDown and MouseUp
			// events are filtered by ChangedButton.
			_middleMouseButtonDownObservable = Observable
				.FromEventPattern<MouseButtonEventHandler, MouseButtonEventArgs>(handler => OpenTkControlHost.MouseDown += handler, handler => OpenTkControlHost.MouseDown -= handler)
				.Where(m => m.EventArgs.ChangedButton == MouseButton.Middle)
				.Select(m => ObservableBoolean.Changed);

			_middleMouseButtonUpObservable = Observable
				.FromEventPattern<MouseButtonEventHandler, MouseButtonEventArgs>(handler => OpenTkControlHost.MouseUp += handler, handler => OpenTkControlHost.MouseUp -= handler)
				.Where(m => m.EventArgs.ChangedButton == MouseButton.Middle)
				.Select(m => ObservableBoolean.Changed);

			// Any button press focuses the host and replays the keys currently held.
			OpenTkControlHost.MouseDown += (sender, args) => HandleMouseDown();

			_keyDownObservable = _keyDownEmitter;

			_keyUpObservable = _keyUpEmitter;

			_mouseWheelDeltaObservable = Observable
				.FromEventPattern<MouseWheelEventHandler, MouseWheelEventArgs>(handler => OpenTkControlHost.MouseWheel += handler, handler => OpenTkControlHost.MouseWheel -= handler)
				.Select(m => m.EventArgs.Delta);

			// This only emits on SizeChanged, so a subscriber attached after the first layout gets
			// no size until the next resize.
			_viewportSizeObservable = Observable
				.FromEventPattern<SizeChangedEventHandler, SizeChangedEventArgs>(handler => SizeChanged += handler, handler => SizeChanged -= handler)
				.Where(m => m.EventArgs.HeightChanged || m.EventArgs.WidthChanged)
				.Select(m =>
				{
					var size = m.EventArgs.NewSize;

					return new Vector2D(size.Width, size.Height);
				});

			// These locals are captured by the lambdas below and act as shared flags read by the
			// polling timer.
			var isLoaded = false;
			var isActive = true;

			System.Windows.Application.Current.Activated += (sender, args) =>
			{
				isActive = true;
			};

			System.Windows.Application.Current.Deactivated += (sender, args) =>
			{
				isActive = false;
			};
			
			Loaded += (sender, args) =>
			{
				isLoaded = true;
			};

			// The interval runs on a timer thread and checks the flags there. DistinctUntilChanged
			// drops repeats, so a still cursor emits nothing. ObserveOnDispatcher moves work to
			// the UI thread before PointFromScreen. The chain is cold, so each subscription starts
			// its own timer.
			var screenCoordinates = Observable.Interval(TimeSpan.FromMilliseconds(10))
				.Where(timeEvent => isActive && isLoaded && _isWindowContentRendered)
				.Select(timeEvent => CursorLocator.GetCursorPosition())
				.DistinctUntilChanged()
				.ObserveOnDispatcher()
				.Select(screenPoint =>
				{
					try
					{
						var point = PointFromScreen(screenPoint);

						double x = point.X;
						// Y is flipped to a bottom-left origin: with ActualHeight 600 and point.Y
						// 100, y becomes 500.
						double y = ActualHeight - point.Y;

						return (Point2D?)new Point2D(x, y);
					}
					catch (Exception)
					{
						// A throw from PointFromScreen becomes null, which the stream below drops.
						return null;
					}
				});

			// This subscription starts its own timer at construction and is never disposed.
			// Take(1) means only the first failed conversion is logged.
			screenCoordinates.Where(value => !value.HasValue).Take(1).Subscribe(value =>
			{
				ExceptionReporter.LogException(new Exception("Unable to convert possibly invalid value to a valid 2D vector."), false);
			});

			_screenCoordinatesObservable = screenCoordinates
				.Where(value => value.HasValue)
				.Select(value => value.Value);

			// This fires when the whole application is deactivated, not only when this control
			// loses focus.
			_applicationDeactivatedObservable = Observable.FromEventPattern<EventHandler, EventArgs>(h => System.Windows.Application.Current.Deactivated += h, h => System.Windows.Application.Current.Deactivated -= h)
				.Select(m => ObservableBoolean.Changed);

			_lostKeyboardFocusObservable = Observable
				.FromEventPattern<KeyboardFocusChangedEventHandler, KeyboardFocusChangedEventArgs>(handler => OpenTkControlHost.LostKeyboardFocus += handler, handler => OpenTkControlHost.LostKeyboardFocus -= handler)
				.Select(m => ObservableBoolean.Changed);

			// The stream emits only when some button is still pressed, i.e. capture was lost in
			// the middle of a drag.
			_lostMouseCaptureObservable = Observable
				.FromEventPattern<MouseEventHandler, MouseEventArgs>(handler => OpenTkControlHost.LostMouseCapture += handler, handler => OpenTkControlHost.LostMouseCapture -= handler)
				.Where(m => m.EventArgs.LeftButton == MouseButtonState.Pressed || m.EventArgs.MiddleButton == MouseButtonState.Pressed || m.EventArgs.RightButton == MouseButtonState.Pressed)
				.Select(m => ObservableBoolean.Changed);

			// IsMouseOver is sampled every 25 ms on the dispatcher, and DistinctUntilChanged
			// reduces that to transitions. IsMouseOver also counts child elements such as the
			// render surface.
			_mouseDirectlyOverObservable = Observable.Interval(TimeSpan.FromMilliseconds(25f))
				.ObserveOnDispatcher()
				.Select(signal => IsMouseOver)
				.DistinctUntilChanged();
		}


		IObservable<ObservableBoolean> IViewPort3DInputObservables.LeftMouseButtonDownObservable => _leftMouseButtonDownObservable;

		IObservable<ObservableBoolean> IViewPort3DInputObservables.LeftMouseButtonUpObservable => _leftMouseButtonUpObservable;

		IObservable<ObservableBoolean> IViewPort3DInputObservables.RightMouseButtonDownObservable => _rightMouseButtonDownObservable;

		IObservable<ObservableBoolean> IViewPort3DInputObservables.RightMouseButtonUpObservable => _rightMouseButtonUpObservable;

		IObservable<ObservableBoolean> IViewPort3DInputObservables.MiddleMouseButtonDownObservable => _middleMouseButtonDownObservable;

		IObservable<ObservableBoolean> IViewPort3DInputObservables.MiddleMouseButtonUpObservable => _middleMouseButtonUpObservable;

		IObservable<Key> IViewPort3DInputObservables.KeyUpObservable => _keyUpObservable;

		IObservable<Key> IViewPort3DInputObservables.KeyDownObservable => _keyDownObservable;

		IObservable<int> IViewPort3DInputObservables.MouseWheelDeltaObservable => _mouseWheelDeltaObservable;

		IObservable<Point2D> IViewPort3DInputObservables.ScreenCoordinatesObservable => _screenCoordinatesObservable;

		IObservable<Vector2D> IViewPort3DInputObservables.ViewportSizeObservable => _viewportSizeObservable;

		IObservable<ObservableBoolean> IViewPort3DInputObservables.ApplicationDeactivatedObservable => _applicationDeactivatedObservable;

		IObservable<ObservableBoolean> IViewPort3DInputObservables.LostKeyboardFocusObservable => _lostKeyboardFocusObservable;

		IObservable<ObservableBoolean> IViewPort3DInputObservables.LostMouseCaptureObservable => _lostMouseCaptureObservable;

		IObservable<bool> IViewPort3DInputObservables.MouseDirectlyOverObservable => _mouseDirectlyOverObservable;

		/// <summary>
		/// This flag stays false until SetWindowContentRendered is called, and until then it blocks
		/// cursor polling.
		/// </summary>
		private bool _isWindowContentRendered;

		/// <summary>
		/// Marks the window content as rendered.
		/// </summary>
		public void SetWindowContentRendered()
		{
			_isWindowContentRendered = true;
		}
		
		/// <summary>
		/// The returned task comes from the render surface's Clear.
		/// </summary>
		public Task Unload()
		{
			return _viewPortRenderImage.Clear();
		}
		
		/// <summary>
		/// Gives full focus to the viewport host.
		/// </summary>
		public void GiveFullFocus()
		{
			// Focus is requested only when the host lacks either logical or keyboard focus. Keys
			// already held at that moment are then replayed as key-downs, so consumers see keys
			// pressed before the viewport had focus.
			if (!OpenTkControlHost.IsFocused || !OpenTkControlHost.IsKeyboardFocused)
			{
				OpenTkControlHost.Focus();
				
				foreach (var key in EnumFacade.GetValues<Key>())
				{
					// Key.None is not a physical key, so it is skipped.
					if (key == Key.None)
					{
						continue;
					}
				
					if (Keyboard.IsKeyDown(key))
					{
						_keyDownEmitter.OnNext(key);
					}
				}
			}
		}

		public void SetInputSettingsView (System.Windows.FrameworkElement frameworkElement)
		{
			// Existing children are cleared so the holder shows only the newest view. The
			// null-conditional check lets a null Children skip the clear.
			if (InputSettingsHolder.Children?.Count > 0)
			{
				InputSettingsHolder.Children.Clear();
			}
			
			InputSettingsHolder.Children.Add(frameworkElement);
		}

		private void HandleMouseDown()
		{
			GiveFullFocus();
		}

		/// <summary>
		/// The key is forwarded before anything else. Arrow keys are then marked handled so they do
		/// not travel on to keyboard navigation outside the host.
		/// </summary>
		private void OpenTkControlHost_OnKeyDown(object sender, KeyEventArgs e)
		{
			_keyDownEmitter.OnNext(e.Key);

			if (e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Up || e.Key == Key.Down)
			{
				e.Handled = true;
			}
		}

		private void OpenTkControlHost_OnKeyUp(object sender, KeyEventArgs e)
		{
			// This mirrors the key-down handler, so each arrow release is handled the same way as
			// its press.
			_keyUpEmitter.OnNext(e.Key);

			if (e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Up || e.Key == Key.Down)
			{
				e.Handled = true;
			}
		}
	}
}
