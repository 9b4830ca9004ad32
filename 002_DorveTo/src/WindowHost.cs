/*
 * Wraps one native OpenGL window and turns the native event queue into the WindowBase callbacks.
 * The constructor creates the window hidden and registers it by native window id in a static map
 * shared by every instance. ProcessEvents pumps and polls the native queue. ProcessEvent looks up
 * the target window in that map and hands the event to a static Process*Event helper, which
 * updates that window's state fields and raises its On* callbacks. Closing is deferred: a Close
 * event only sets mustDestroy, and the window is torn down at the end of its own next
 * ProcessEvents call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

internal sealed partial class WindowHost : WindowBase
{
	/// <summary>
	/// Holds the native window pointer; DestroyWindow resets it to IntPtr.Zero.
	/// </summary>
	private NativeWindowHandle2 handle;
	/// <summary>
	/// Key into the static windows map; reset to 0 after destruction.
	/// </summary>
	private uint windowId;
	/// <summary>
	/// Tracks the native Shown/Hidden events and is what IsActive reports, so it changes only when
	/// those events are processed.
	/// </summary>
	private bool isShown;
	private bool isFocused;
	/// <summary>
	/// Set by SetVisible; while false, mouse presses and releases toggle the input grab in
	/// ProcessMouseButtonEvent.
	/// </summary>
	private bool isVisible;
	private bool isCreated;
	/// <summary>
	/// Set once OnClosing was not cancelled; ProcessEvents destroys the window after draining the
	/// queue.
	/// </summary>
	private bool mustDestroy;
	private bool isDisposed;
	/// <summary>
	/// True only while OnClosing runs, so a RequestClose from inside the handler pushes no second
	/// Close event.
	/// </summary>
	private volatile bool isInClosingEvent;
	private Brush2 cursor = Brush2.CreateDefault();
	private WindowStateKind windowState;
	private WindowStateKind previousWindowState;
	private FrameKind frameStyle;
	private Icon icon;
	private IntPtr nativeCursor = IntPtr.Zero;
	private char[] textBuffer = new char[0x20];
	/// <summary>
	/// Guards this instance's state; lock is re-entrant, so methods holding it may call
	/// ProcessEvents, which takes it again.
	/// </summary>
	private readonly object syncRoot = new();
	private bool showInTaskbar = true;

	public WindowHost(int x, int y, int width, int height, string title, CreateFlags flags, ScreenCell screen)
	{
		lock (syncRoot)
		{
			NativeApi2.Initialize();
			Rectangle bounds = screen.GetBounds();
			NativeStyle style = ToNativeStyle(flags);
			// OpenGl and Hidden are always added, so the window starts invisible regardless of the
			// flags.
			style |= NativeStyle.OpenGl;
			style |= NativeStyle.Hidden;
			if (SingletonHost.GetInitialContext().IsHighDpiEnabled() == true)
			{
				style |= NativeStyle.AllowHighDpi;
			}
			// The initial state becomes Fullscreen for either fullscreen style; otherwise
			// windowState keeps its default value.
			if ((style & NativeStyle.FullscreenDesktop) != 0 || (style & NativeStyle.Fullscreen) != 0)
			{
				windowState = WindowStateKind.Fullscreen;
			}
			if ((style & NativeStyle.Resizable) == 0)
			{
				frameStyle = FrameKind.Fixed;
			}
			IntPtr hwnd;
			lock (NativeApi2.SyncRoot)
			{
				// Coordinates are relative to the screen: for screen bounds starting at (1920, 0)
				// with x=100, y=50, the window is placed at (2020, 50).
				hwnd = NativeApi2.CreateWindow(title, bounds.Left + x, bounds.Top + y, width, height, style);
				isCreated = true;
			}
			// The id is not registered yet, so events polled here for the new window find no map
			// entry and are consumed without dispatch.
			ProcessEvents();
			handle = new NativeWindowHandle2(hwnd, null);
			windowId = NativeApi2.GetWindowId(hwnd);
			windows.Add(windowId, this);
		}
	}

	/// <summary>
	/// Shared by all instances, so any window's ProcessEvents dispatches queued events for every
	/// registered window.
	/// </summary>
	private static readonly Dictionary<uint, WindowHost> windows = new();

	/// <summary>
	/// The fullscreen flag maps to FullscreenDesktop under the default context and to Fullscreen
	/// otherwise; Resizable is added unless FixedWindow is set.
	/// </summary>
	private static NativeStyle ToNativeStyle(CreateFlags flags)
	{
		NativeStyle style = new();
		if ((flags & CreateFlags.Fullscreen) != 0)
		{
			if (DefaultSessionFactory.IsUsingDefaultContext())
			{
				style |= NativeStyle.FullscreenDesktop;
			}
			else
			{
				style |= NativeStyle.Fullscreen;
			}
		}
		if ((flags & CreateFlags.FixedWindow) == 0)
		{
			style |= NativeStyle.Resizable;
		}
		return style;
	}

	private static KeyCode TranslateKey(ItemIdList scancode)
	{
		return KeyMapper.MapKey(scancode);
	}

	/// <summary>
	/// Resolves the key to a scancode with NativeApi2.GetItemIdList, then maps it through the
	/// scancode overload.
	/// </summary>
	private static KeyCode TranslateKey(ItemRef key)
	{
		ItemIdList scancode = NativeApi2.GetItemIdList(key);
		return TranslateKey(scancode);
	}

	/// <summary>
	/// Each message kind carries its window id in a different member of the event, so every case
	/// reads the id from its own field. Returns 0 when a registered window handled the event and 1
	/// otherwise, including for kinds with no case.
	/// </summary>
	private int ProcessEvent(ref ObjectLayout ev)
	{
		bool processed = false;
		WindowHost window = null;
		MessageKind kind = ev.Primary;
		switch (kind)
		{
			case MessageKind.WindowEvent:
			{
				if (windows.TryGetValue(ev.Secondary.WindowId, out window) == true)
				{
					ProcessWindowEvent(window, ev.Secondary);
					processed = true;
				}
				break;
			}
			case MessageKind.KeyDown:
			case MessageKind.KeyUp:
			{
				if (windows.TryGetValue(ev.Tertiary.WindowId, out window) == true)
				{
					ProcessKeyEvent(window, ev);
					processed = true;
				}
				break;
			}
			case MessageKind.TextInput:
			{
				if (windows.TryGetValue(ev.Fifth.WindowId, out window) == true)
				{
					ProcessTextInputEvent(window, ev.Fifth);
					processed = true;
				}
				break;
			}
			case MessageKind.MouseButtonDown:
			case MessageKind.MouseButtonUp:
			{
				if (windows.TryGetValue(ev.Seventh.Offset, out window) == true)
				{
					ProcessMouseButtonEvent(window, ev.Seventh);
					processed = true;
				}
				break;
			}
			case MessageKind.MouseMotion:
			{
				if (windows.TryGetValue(ev.Sixth.WindowId, out window) == true)
				{
					ProcessMouseMotionEvent(window, ev.Sixth);
					processed = true;
				}
				break;
			}
			case MessageKind.MouseWheel:
			{
				if (windows.TryGetValue(ev.Eighth.WindowId, out window) == true)
				{
					ProcessMouseWheelEvent(window, ev.Eighth);
					processed = true;
				}
				break;
			}
			case MessageKind.DropFile:
			{
				if (windows.TryGetValue(ev.Seventeenth.Length, out window) == true)
				{
					ProcessDropEvent(window, ev.Seventeenth);
					// The native path buffer is released after ProcessDropEvent has copied it into
					// a managed string.
					NativeApi2.Free(ev.Seventeenth.Handle);
					processed = true;
				}
				break;
			}
		}
		if (processed == false)
		{
			return 1;
		}
		return 0;
	}

	private static void ProcessMouseButtonEvent(WindowHost window, RecordHeader2 ev)
	{
		bool pressed = ev.Kind == StyleKind.Pressed;
		if (window.isVisible == false)
		{
			// While the window is not visible, pressing grabs input and releasing frees it.
			NativeApi2.SetWindowGrab(window.handle.GetHandle(), pressed);
		}
		GamepadButton button = SurveyorCanvas.ToLineStyle(ev.Owner);
		if (pressed == true)
		{
			window.OnMouseDown(button);
		}
		else
		{
			window.OnMouseUp(button);
		}
	}

	private static void ProcessKeyEvent(WindowHost window, ObjectLayout ev)
	{
		bool pressed = ev.Tertiary.State == StyleKind.Pressed;
		KeyCode key = TranslateKey(ev.Tertiary.Keysym.Scancode);
		if (pressed == true)
		{
			// A Repeat count above zero is passed on as the key-repeat flag.
			window.OnKeyDown(key, ev.Tertiary.Repeat > 0);
		}
		else
		{
			window.OnKeyUp(key);
		}
	}

	/// <summary>
	/// Converts window coordinates to drawable pixels. With a drawable width of 2560 and a window
	/// width of 1280, scale is 2 and (100, 50) becomes (200, 100). The scale is also stored in
	/// SurveyorCanvas.PixelScale.
	/// </summary>
	private static void ProcessMouseMotionEvent(WindowHost window, PaddingInfo ev)
	{
		Size screenSize = window.ScreenSize();
		float screenWidth = screenSize.Width;
		Size size = window.Size();
		float scale = screenWidth / size.Width;
		window.OnMouseMove((int)Math.Round(ev.X * scale), (int)Math.Round(ev.Y * scale));
		SurveyorCanvas.PixelScale = scale;
	}

	private static void ProcessMouseWheelEvent(WindowHost window, GridRecord ev)
	{
		window.OnMouseWheel(ev.X, ev.Y);
	}

	private static void ProcessDropEvent(WindowHost window, NativeRegion2 ev)
	{
		string path = Marshal.PtrToStringAuto(ev.Handle);
		window.OnFileDrop(path);
	}

	private static void ProcessWindowEvent(WindowHost window, NativeSessionRecord ev)
	{
		switch (ev.Event)
		{
			// OnClosing runs with isInClosingEvent set and cleared in a finally block. If a
			// handler sets Cancel, OnClosed is not raised and the window stays.
			case EventKind.Close:
			{
				System.ComponentModel.CancelEventArgs args = new();
				window.isInClosingEvent = true;
				try
				{
					window.OnClosing(args);
				}
				finally
				{
					window.isInClosingEvent = false;
				}
				if (args.Cancel == true)
				{
					return;
				}
				window.OnClosed(EventArgs.Empty);
				window.mustDestroy = true;
				break;
			}
			case EventKind.Enter:
			{
				window.OnMouseEnter(EventArgs.Empty);
				break;
			}
			case EventKind.Leave:
			{
				window.OnMouseLeave(EventArgs.Empty);
				break;
			}
			case EventKind.FocusGained:
			{
				window.isFocused = true;
				window.OnFocusedChanged(EventArgs.Empty);
				break;
			}
			case EventKind.FocusLost:
			{
				window.isFocused = false;
				window.OnFocusedChanged(EventArgs.Empty);
				break;
			}
			case EventKind.Hidden:
			{
				window.isShown = false;
				window.OnVisibleChanged(EventArgs.Empty);
				break;
			}
			case EventKind.Shown:
			{
				window.isShown = true;
				window.OnVisibleChanged(EventArgs.Empty);
				break;
			}
			case EventKind.Maximized:
			{
				window.windowState = WindowStateKind.Maximized;
				window.OnWindowStateChanged(EventArgs.Empty);
				break;
			}
			case EventKind.Minimized:
			{
				// The pre-minimize state is saved only on the first Minimized event, so repeated
				// events do not overwrite it with Minimized.
				if (window.windowState != WindowStateKind.Minimized)
				{
					window.previousWindowState = window.windowState;
				}
				window.windowState = WindowStateKind.Minimized;
				window.OnWindowStateChanged(EventArgs.Empty);
				break;
			}
			case EventKind.Restored:
			{
				// Restored returns to whatever state was saved when the window was minimized.
				window.windowState = window.previousWindowState;
				window.OnWindowStateChanged(EventArgs.Empty);
				break;
			}
			case EventKind.Moved:
			{
				window.OnMove(EventArgs.Empty);
				break;
			}
			case EventKind.Resized:
			case EventKind.SizeChanged:
			{
				window.OnResize(EventArgs.Empty);
				break;
			}
		}
	}

	/// <summary>
	/// isCreated is cleared first, so later guarded calls see the window as gone. The map entry is
	/// removed and the native window destroyed under NativeApi2.SyncRoot. windowId and the handle
	/// are reset even when the handle was already zero.
	/// </summary>
	private void DestroyWindow()
	{
		isCreated = false;
		if (handle.GetHandle() != IntPtr.Zero)
		{
			SetShowInTaskbar(true);
			lock (NativeApi2.SyncRoot)
			{
				if (windows.ContainsKey(windowId) == true)
				{
					windows.Remove(windowId);
				}
				NativeApi2.DestroyWindow(handle.GetHandle());
			}
		}
		windowId = 0u;
		handle.SetHandle(IntPtr.Zero);
	}

	private void SetGrab(bool grab)
	{
		NativeApi2.SetWindowGrab(handle.GetHandle(), grab);
	}

	private void UpdateShowInTaskbar(bool show)
	{
		_ = NativeApi2.ShowCursor(show);
	}

	/// <summary>
	/// Hides and then shows the window, pumping events after each step so the Hidden and Shown
	/// events are dispatched in that order and isShown ends true.
	/// </summary>
	private void RefreshVisibility()
	{
		NativeApi2.HideWindow(handle.GetHandle());

		ProcessEvents();

		NativeApi2.ShowWindow(handle.GetHandle());

		ProcessEvents();
	}

	/// <summary>
	/// Undoes the current fullscreen, maximized or minimized state natively. A processed Restored
	/// event may set windowState to previousWindowState first, but it is then overwritten with
	/// Normal.
	/// </summary>
	private void RestoreWindow()
	{
		switch (WindowState())
		{
			case WindowStateKind.Fullscreen:
			{
				NativeApi2.SetWindowFullscreen(handle.GetHandle(), 0u);

				break;
			}
			case WindowStateKind.Maximized:
			{
				NativeApi2.RestoreWindow(handle.GetHandle());

				RefreshVisibility();
				break;
			}
			case WindowStateKind.Minimized:
			{
				NativeApi2.RestoreWindow(handle.GetHandle());
				break;
			}
		}
		ProcessEvents();
		windowState = WindowStateKind.Normal;
	}

	public override Brush2 CursorShape() => cursor;

	/// <summary>
	/// Does not close directly. It pushes a synthetic Close event, so the close goes through
	/// OnClosing on the next ProcessEvents. Nothing is pushed once destruction is pending or while
	/// OnClosing is running.
	/// </summary>
	public override void RequestClose()
	{
		lock (syncRoot)
		{
			if (IsCreated() == true && mustDestroy == false && isInClosingEvent == false)
			{
				ObjectLayout ev = default;
				ev.Primary = MessageKind.WindowEvent;
				ev.Secondary.Event = EventKind.Close;
				ev.Secondary.WindowId = windowId;
				lock (NativeApi2.SyncRoot)
				{
					NativeApi2.PushEvent(ref ev);
				}
			}
		}
	}

	/// <summary>
	/// Events are drained until PollEvent returns 0. Destruction happens only after the loop, so
	/// events already queued are still dispatched.
	/// </summary>
	public override void ProcessEvents()
	{
		base.ProcessEvents();
		lock (syncRoot)
		{
			if (IsCreated() == true)
			{
				NativeApi2.PumpEvents();

				while (NativeApi2.PollEvent(out ObjectLayout ev) > 0)
				{
					_ = ProcessEvent(ref ev);
				}
				if (mustDestroy == true)
				{
					DestroyWindow();
				}
			}
		}
	}

	/// <summary>
	/// Subtracts the window location: with the window at (100, 200), screen point (150, 260)
	/// becomes (50, 60). ToScreen adds it back.
	/// </summary>
	public override Point ToLocal(Point point)
	{
		Point location = Location();
		return new(point.X - location.X, point.Y - location.Y);
	}

	public override Point ToScreen(Point point)
	{
		Point location = Location();
		return new(point.X + location.X, point.Y + location.Y);
	}

	public override Icon Icon
	{
		get => icon;
		// Copies the icon into a 32bpp ARGB bitmap and builds a native surface over the locked
		// pixels. The surface is freed right after SetWindowIcon, and the bits are unlocked
		// afterwards. A null value clears the native icon. When the window is not created, the
		// value is not stored and no event is raised.
		set
		{
			lock (syncRoot)
			{
				if (IsCreated() == true)
				{
					if (value != null)
					{
						using (Bitmap bitmap = value.ToBitmap())
						{
							BitmapData data = bitmap.LockBits(new(0, 0, value.Width, value.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
							nint surface = NativeApi2.CreateSurfaceFrom(data.Scan0, data.Width, data.Height, 32, data.Stride, 0x00FF0000u, 0x0000FF00u, 0x000000FFu, 0xFF000000u);
							NativeApi2.SetWindowIcon(handle.GetHandle(), surface);
							NativeApi2.FreeSurface(surface);

							bitmap.UnlockBits(data);
						}
					}
					else
					{
						NativeApi2.SetWindowIcon(handle.GetHandle(), IntPtr.Zero);
					}
					icon = value;
					OnIconChanged(EventArgs.Empty);
				}
			}
		}
	}

	public override string Title
	{
		get
		{
			lock (syncRoot)
			{
				if (IsCreated() == true)
				{
					// Reads the title from the native window each time; returns an empty string
					// when the window is not created.
					return NativeApi2.GetWindowTitle(handle.GetHandle());
				}
				return string.Empty;
			}
		}
		set
		{
			lock (syncRoot)
			{
				if (IsCreated() == true)
				{
					NativeApi2.SetWindowTitle(handle.GetHandle(), value);
				}
			}
		}
	}

	public override bool IsFocused() => isFocused;

	public override bool IsActive() => isShown;

	/// <summary>
	/// Only issues native show or hide; IsActive changes once the resulting Shown or Hidden event
	/// is processed.
	/// </summary>
	public override void SetActive(bool active)
	{
		lock (syncRoot)
		{
			if (IsCreated() == true)
			{
				if (active == true)
				{
					NativeApi2.ShowWindow(handle.GetHandle());
				}
				else
				{
					NativeApi2.HideWindow(handle.GetHandle());
				}
			}
		}
	}

	public override bool IsCreated() => isCreated;

	public override INativeHandleHolder NativeHandle() => handle;

	public override WindowStateKind WindowState() => windowState;

	/// <summary>
	/// Does nothing if the window is not created or already in the requested state. Fullscreen and
	/// Maximized first restore to Normal. Minimized saves the current state for the later Restored
	/// event. Afterwards, the input grab is set when ShowInTaskbar is false.
	/// </summary>
	public override void SetWindowState(WindowStateKind state)
	{
		lock (syncRoot)
		{
			if (IsCreated() == true && WindowState() != state)
			{
				switch (state)
				{
					case WindowStateKind.Fullscreen:
					{
						RestoreWindow();
						if (DefaultSessionFactory.IsUsingDefaultContext() == true)
						{
							// The flag value passed depends on whether the default context is in
							// use.
							bool failed = NativeApi2.SetWindowFullscreen(handle.GetHandle(), 4097u) < 0;
						}
						else
						{
							bool failed = NativeApi2.SetWindowFullscreen(handle.GetHandle(), 1u) < 0;
						}
						NativeApi2.RaiseWindow(handle.GetHandle());

						windowState = WindowStateKind.Fullscreen;
						break;
					}
					case WindowStateKind.Maximized:
					{
						RestoreWindow();
						NativeApi2.MaximizeWindow(handle.GetHandle());

						windowState = WindowStateKind.Maximized;
						break;
					}
					case WindowStateKind.Minimized:
					{
						NativeApi2.MinimizeWindow(handle.GetHandle());

						previousWindowState = windowState;
						windowState = WindowStateKind.Minimized;
						break;
					}
					case WindowStateKind.Normal:
					{
						RestoreWindow();
						break;
					}
				}
				if (ShowInTaskbar() == false)
				{
					SetGrab(true);
				}
			}
		}
	}

	public override FrameKind FrameStyle() => frameStyle;

	/// <summary>
	/// Hidden and Resizable toggle the native border and record the new style. Fixed makes no
	/// native call and leaves frameStyle unchanged. OnFrameStyleChanged is raised outside the lock
	/// whenever the style differed and the window exists.
	/// </summary>
	public override void SetFrameStyle(FrameKind style)
	{
		if (FrameStyle() != style)
		{
			lock (syncRoot)
			{
				if (IsCreated() == true)
				{
					switch (style)
					{
						case FrameKind.Hidden:
						{
							NativeApi2.SetWindowBordered(handle.GetHandle(), false);
							frameStyle = FrameKind.Hidden;
							break;
						}
						case FrameKind.Fixed:
						{
							break;
						}
						case FrameKind.Resizable:
						{
							NativeApi2.SetWindowBordered(handle.GetHandle(), true);
							frameStyle = FrameKind.Resizable;
							break;
						}
					}
				}
			}
			if (IsCreated() == true)
			{
				OnFrameStyleChanged(EventArgs.Empty);
			}
		}
	}

	/// <summary>
	/// Location and size are read under separate locks, so they are two independent native queries.
	/// </summary>
	public override Rectangle Bounds()
	{
		return new(Location(), Size());
	}

	/// <summary>
	/// Sets the size before the location.
	/// </summary>
	public override void SetBounds(Rectangle bounds)
	{
		SetSize(bounds.Size);
		SetLocation(bounds.Location);
	}

	public override Point Location()
	{
		lock (syncRoot)
		{
			if (IsCreated() == true)
			{
				NativeApi2.GetWindowPosition(handle.GetHandle(), out int x, out int y);

				return new(x, y);
			}
			return default;
		}
	}

	public override void SetLocation(Point location)
	{
		lock (syncRoot)
		{
			if (IsCreated() == true)
			{
				NativeApi2.SetWindowPosition(handle.GetHandle(), location.X, location.Y);
			}
		}
	}

	public override Size Size()
	{
		lock (syncRoot)
		{
			if (IsCreated() == true)
			{
				NativeApi2.GetWindowSize(handle.GetHandle(), out int width, out int height);
				return new(width, height);
			}
			return default;
		}
	}

	public override void SetSize(Size size)
	{
		lock (syncRoot)
		{
			if (IsCreated() == true)
			{
				NativeApi2.SetWindowSize(handle.GetHandle(), size.Width, size.Height);
			}
		}
	}

	/// <summary>
	/// Above the version threshold, the GL drawable size is used, which can differ from the window
	/// size on high-DPI displays. Otherwise the window size is returned.
	/// </summary>
	public override Size ScreenSize()
	{
		PartNumber version = NativeApi2.GetVersion();
		int width;
		int height;
		if (version.ToVersionNumber() > 2000)
		{
			NativeApi2.Gl.GetDrawableSize(handle.GetHandle(), out width, out height);
		}
		else
		{
			NativeApi2.GetWindowSize(handle.GetHandle(), out width, out height);
		}
		return new(width, height);
	}

	/// <summary>
	/// Scales a drawable-pixel size back to window units. With a window width of 1280 and a
	/// drawable width of 2560, scale is 0.5, so 800x600 becomes SetSize(400, 300). Fractions are
	/// truncated by the int cast.
	/// </summary>
	public override void ScaleTo(Size size)
	{
		Size current = Size();
		float width = current.Width;
		Size screenSize = ScreenSize();
		float scale = width / screenSize.Width;
		SetSize(new Size((int)(size.Width * scale), (int)(size.Height * scale)));
	}

	public override bool IsVisible() => isVisible;

	public override void SetVisible(bool visible)
	{
		lock (syncRoot)
		{
			if (IsCreated() == false || visible == isVisible)
			{
				return;
			}
			// Making the window visible grabs input and hiding it releases the grab.
			SetGrab(visible);
			isVisible = visible;
		}
	}

	public override bool ShowInTaskbar() => showInTaskbar;

	public override void SetShowInTaskbar(bool show)
	{
		lock (syncRoot)
		{
			if (IsCreated() == false || show == showInTaskbar)
			{
				return;
			}
			// Passes the flag to NativeApi2.ShowCursor and records it only when the window exists
			// and the value changes.
			UpdateShowInTaskbar(show);
			showInTaskbar = show;
		}
	}

	/// <summary>
	/// Explicit disposal destroys the native window and frees any native cursor. Finalizer-path
	/// disposal only queues a Close event through RequestClose. isDisposed is set in both cases, so
	/// later calls do nothing.
	/// </summary>
	protected override void Dispose4(bool disposing)
	{
		if (isDisposed == false)
		{
			lock (syncRoot)
			{
				if (disposing == true)
				{
					if (IsCreated() == true)
					{
						DestroyWindow();
					}
					if (nativeCursor != IntPtr.Zero)
					{
						NativeApi2.FreeCursor(nativeCursor);
						nativeCursor = IntPtr.Zero;
					}
				}
				else if (IsCreated() == true)
				{
					RequestClose();
				}
				isDisposed = true;
			}
		}
	}
}
