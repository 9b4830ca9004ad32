using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

/// <summary>
/// IOHIDManager based reader for mouse, keyboard and joystick devices
/// </summary>
internal sealed partial class HidInputManager : ISessionScope, IDisposable, IPointSource, IReader, IIndexedLookup
{
	#region fields and props

	/// <summary>
	/// Factor applied to scroll wheel deltas reported by the event tap.
	/// </summary>
	private const double scale = 0.10000000149011612;

	/// <summary>
	/// The mouse events the event tap listens to (buttons, moves, drags and scrolling).
	/// </summary>
	private const long mouseEventMask = 239075390L;

	/// <summary>
	/// Points to the shared manager object.
	/// </summary>
	private IntPtr manager;

	/// <summary>
	/// The run loop the manager and devices are scheduled on.
	/// </summary>
	private readonly IntPtr runLoop;

	/// <summary>
	/// The criteria used to match devices.
	/// </summary>
	private readonly MatchingCriteria matchingCriteria;

	/// <summary>
	/// The mouse event tap.
	/// </summary>
	private IntPtr eventTap = IntPtr.Zero;

	/// <summary>
	/// The run loop source of the event tap.
	/// </summary>
	private IntPtr eventSource = IntPtr.Zero;

	/// <summary>
	/// The mouse state we publish.
	/// </summary>
	private DrawingSurface currentMouse;

	/// <summary>
	/// Device matching callback.
	/// </summary>
	private IoKitNative.DeviceCallback matchingCallback;

	/// <summary>
	/// Device removal callback.
	/// </summary>
	private IoKitNative.DeviceCallback removalCallback;

	/// <summary>
	/// Input value callback.
	/// </summary>
	private IoKitNative.InputValueCallback inputValueCallback;

	/// <summary>
	/// Tracks when to stop receiving input.
	/// </summary>
	private bool disposed;

	/// <summary>
	/// Event tap callback.
	/// </summary>
	private NativeBridge.RunLoopCallback eventTapCallback;

	/// <summary>
	/// A list of mouse devices.
	/// </summary>
	private readonly SlotMap<DeviceRecord> mouseDevices = new SlotMap<DeviceRecord>();

	/// <summary>
	/// A list of keyboard devices.
	/// </summary>
	private readonly SlotMap<ButtonRecord> keyboardDevices = new SlotMap<ButtonRecord>();

	/// <summary>
	/// A list of joystick devices.
	/// </summary>
	private readonly SlotMap<HidDevice> joystickDevices = new SlotMap<HidDevice>();

	/// <summary>
	/// The run loop mode used for scheduling.
	/// </summary>
	private readonly IntPtr runLoopMode = CoreFoundation.RunLoopDefaultMode;

	private readonly ChannelStateBuilder channels = new ChannelStateBuilder();
	private readonly List<ElementUsage> axisElements = new List<ElementUsage>();
	private readonly List<ElementUsage> buttonElements = new List<ElementUsage>();
	private readonly List<ElementUsage> hatElements = new List<ElementUsage>();
	private readonly List<ElementUsage> vendorElements = new List<ElementUsage>();

	#endregion

	public HidInputManager()
	{
		runLoop = CoreFoundation.CFRunLoopGetCurrent();
		if (runLoop == IntPtr.Zero)
		{
			runLoop = CoreFoundation.CFRunLoopGetMain();
		}
		if (runLoop == IntPtr.Zero)
			throw new InvalidOperationException();

		CoreFoundation.CFRetain(runLoop);

		matchingCallback = DeviceMatching;
		removalCallback = DeviceRemoval;
		inputValueCallback = DeviceInputValue;

		manager = IoKitNative.CreateManager(IntPtr.Zero, IntPtr.Zero);
		if (manager == IntPtr.Zero)
			throw new NotSupportedException();

		SetupManager(manager);

		StartEventTap();
	}

	/// <summary>
	/// Translates keyboard usages into key codes.
	/// </summary>
	private static readonly KeyCode[] translateUsage = new[]
	{
		// 0x00
		KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown,

		// 0x04 letters
		KeyCode.A, KeyCode.B, KeyCode.C, KeyCode.D, KeyCode.E, KeyCode.F, KeyCode.G,
		KeyCode.H, KeyCode.I, KeyCode.J, KeyCode.K, KeyCode.L, KeyCode.M, KeyCode.N,
		KeyCode.O, KeyCode.P, KeyCode.Q, KeyCode.R, KeyCode.S, KeyCode.T, KeyCode.U,
		KeyCode.V, KeyCode.W, KeyCode.X, KeyCode.Y, KeyCode.Z,

		// 0x1E digits
		KeyCode.Number1, KeyCode.Number2, KeyCode.Number3, KeyCode.Number4, KeyCode.Number5,
		KeyCode.Number6, KeyCode.Number7, KeyCode.Number8, KeyCode.Number9, KeyCode.Number0,

		// 0x28
		KeyCode.Enter, KeyCode.Escape, KeyCode.BackSpace, KeyCode.Tab, KeyCode.Space,
		KeyCode.Minus, KeyCode.Plus, KeyCode.BracketLeft, KeyCode.BracketRight, KeyCode.BackSlash,
		KeyCode.Minus, KeyCode.Semicolon, KeyCode.Quote, KeyCode.Tilde, KeyCode.Comma,
		KeyCode.Period, KeyCode.Slash, KeyCode.CapsLock,

		// 0x3A function keys
		KeyCode.F1, KeyCode.F2, KeyCode.F3, KeyCode.F4, KeyCode.F5, KeyCode.F6,
		KeyCode.F7, KeyCode.F8, KeyCode.F9, KeyCode.F10, KeyCode.F11, KeyCode.F12,

		// 0x46
		KeyCode.PrintScreen, KeyCode.ScrollLock, KeyCode.Pause, KeyCode.Insert, KeyCode.Home,
		KeyCode.PageUp, KeyCode.Delete, KeyCode.End, KeyCode.PageDown,
		KeyCode.Right, KeyCode.Left, KeyCode.Down, KeyCode.Up,

		// 0x53 keypad
		KeyCode.NumLock, KeyCode.KeypadDivide, KeyCode.KeypadMultiply, KeyCode.KeypadSubtract,
		KeyCode.KeypadAdd, KeyCode.KeypadEnter,
		KeyCode.Keypad1, KeyCode.Keypad2, KeyCode.Keypad3, KeyCode.Keypad4, KeyCode.Keypad5,
		KeyCode.Keypad6, KeyCode.Keypad7, KeyCode.Keypad8, KeyCode.Keypad9, KeyCode.Keypad0,
		KeyCode.KeypadDecimal, KeyCode.BackSlash,

		// 0x65
		KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown,

		// 0x68 function keys
		KeyCode.F13, KeyCode.F14, KeyCode.F15, KeyCode.F16, KeyCode.F17, KeyCode.F18,
		KeyCode.F19, KeyCode.F20, KeyCode.F21, KeyCode.F22, KeyCode.F23, KeyCode.F24,

		// 0x74
		KeyCode.Unknown, KeyCode.Unknown, KeyCode.Menu,
		KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown,
		KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown,

		// 0x82 locking keys
		KeyCode.CapsLock, KeyCode.NumLock, KeyCode.ScrollLock, KeyCode.KeypadDecimal,

		// 0x86
		KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown,
		KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown,
		KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown,
		KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown,

		// 0x9E
		KeyCode.Enter,

		// 0x9F
		KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown,
		KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown,
		KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown,
		KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown,
		KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown,
		KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown,
		KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown,
		KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown,
		KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown,
		KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown,
		KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown,
		KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown,
		KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown, KeyCode.Unknown,

		// 0xE0 modifiers
		KeyCode.ControlLeft, KeyCode.ShiftLeft, KeyCode.AltLeft, KeyCode.WinLeft,
		KeyCode.ControlRight, KeyCode.ShiftRight, KeyCode.AltRight, KeyCode.WinRight
	};


	private void StartEventTap()
	{
		eventTapCallback = new NativeBridge.RunLoopCallback(HandleEventTap);
		eventTap = NativeBridge.EventTapCreate(default(AllocatorRef), default(CreateOptions), SchedulingPriority.ListenOnly,
			(RunLoopContextId)mouseEventMask, eventTapCallback, IntPtr.Zero);
		if (eventTap != IntPtr.Zero)
		{
			eventSource = CoreFoundation.CFMachPortCreateRunLoopSource(IntPtr.Zero, eventTap, IntPtr.Zero);
			CoreFoundation.CFRunLoopAddSource(runLoop, eventSource, CoreFoundation.RunLoopDefaultMode);
		}
	}

	private IntPtr HandleEventTap(IntPtr proxy, RunLoopEventKind type, IntPtr cgEvent, IntPtr info)
	{
		try
		{
			currentMouse.SetConnected(true);

			switch (type)
			{
				case RunLoopEventKind.LeftMouseDown:
				case RunLoopEventKind.RightMouseDown:
				case RunLoopEventKind.OtherMouseDown:
					currentMouse[(GamepadButton)TranslateButton(NativeBridge.EventGetIntegerValueField(cgEvent, AxisCode.MouseButtonNumber))] = true;
					break;

				case RunLoopEventKind.LeftMouseUp:
				case RunLoopEventKind.RightMouseUp:
				case RunLoopEventKind.OtherMouseUp:
					currentMouse[(GamepadButton)TranslateButton(NativeBridge.EventGetIntegerValueField(cgEvent, AxisCode.MouseButtonNumber))] = false;
					break;

				case RunLoopEventKind.MouseMoved:
				case RunLoopEventKind.LeftMouseDragged:
				case RunLoopEventKind.RightMouseDragged:
				case RunLoopEventKind.OtherMouseDragged:
					GridPoint location = NativeBridge.EventGetLocation(cgEvent);
					currentMouse.SetLocationX((int)Math.Round((double)location.x));
					currentMouse.SetLocationY((int)Math.Round((double)location.y));
					break;

				case RunLoopEventKind.ScrollWheel:
					double horizontal = NativeBridge.EventGetDoubleValueField(cgEvent, AxisCode.ScrollWheelPointDeltaAxis2) * scale;
					double vertical = NativeBridge.EventGetDoubleValueField(cgEvent, AxisCode.ScrollWheelPointDeltaAxis1) * scale;
					currentMouse.Grow((float)(-horizontal), (float)vertical);
					break;
			}
		}
		catch (Exception)
		{
		}

		return cgEvent;
	}

	/// <summary>
	/// The event tap numbers the right button 1 and the middle button 2.
	/// </summary>
	private static int TranslateButton(int button)
	{
		switch (button)
		{
			case 1:
				return 2;
			case 2:
				return 1;
			default:
				return button;
		}
	}

	private void SetupManager(IntPtr manager)
	{
		IoKitNative.RegisterDeviceMatchingCallback(manager, matchingCallback, IntPtr.Zero);
		IoKitNative.RegisterDeviceRemovalCallback(manager, removalCallback, IntPtr.Zero);
		IoKitNative.ScheduleManager(manager, runLoop, runLoopMode);
		IoKitNative.SetDeviceMatching(manager, matchingCriteria.GetHandle());
		IoKitNative.OpenManager(manager, IntPtr.Zero);
	}

	private void DeviceMatching(IntPtr context, IntPtr result, IntPtr sender, IntPtr device)
	{
		bool registerInputCallback = false;
		try
		{
			if (IoKitNative.OpenDevice(device, IntPtr.Zero) == IntPtr.Zero)
			{
				if (IoKitNative.DeviceConformsTo(device, UsagePage.GenericDesktop, (int)GenericDesktopUsage.Mouse))
				{
					RecogniseMouseDevice(sender, device);
					registerInputCallback = true;
				}

				if (IoKitNative.DeviceConformsTo(device, UsagePage.GenericDesktop, (int)GenericDesktopUsage.Keyboard))
				{
					RecogniseKeyboardDevice(sender, device);
					registerInputCallback = true;
				}

				bool anyJoystick = false;
				anyJoystick |= IoKitNative.DeviceConformsTo(device, UsagePage.GenericDesktop, (int)GenericDesktopUsage.Joystick);
				anyJoystick |= IoKitNative.DeviceConformsTo(device, UsagePage.GenericDesktop, (int)GenericDesktopUsage.GamePad);
				anyJoystick |= IoKitNative.DeviceConformsTo(device, UsagePage.GenericDesktop, (int)GenericDesktopUsage.MultiAxisController);
				anyJoystick |= IoKitNative.DeviceConformsTo(device, UsagePage.GenericDesktop, (int)GenericDesktopUsage.Wheel);

				if (anyJoystick)
				{
					RecogniseJoystickDevice(sender, device);
					registerInputCallback = true;
				}

				if (registerInputCallback)
				{
					IoKitNative.RegisterInputValueCallback(device, inputValueCallback, device);
					IoKitNative.ScheduleDevice(device, runLoop, runLoopMode);
				}
			}
		}
		catch (Exception)
		{
		}
	}

	private void DeviceRemoval(IntPtr context, IntPtr result, IntPtr sender, IntPtr device)
	{
		var unregisterInputCallback = false;
		try
		{
			long id = device.ToInt64();

			if (mouseDevices.TryGet(id, out DeviceRecord mouse))
			{
				RemoveMouseDevice(sender, id);
				unregisterInputCallback = true;
			}

			if (keyboardDevices.TryGet(id, out ButtonRecord keyboard))
			{
				RemoveKeyboardDevice(sender, id);
				unregisterInputCallback = true;
			}

			if (joystickDevices.TryGet(id, out HidDevice joystick))
			{
				RemoveJoystickDevice(sender, id);
				unregisterInputCallback = true;
			}

			if (unregisterInputCallback)
			{
				IoKitNative.RegisterInputValueHandler(device, IntPtr.Zero, IntPtr.Zero);
				IoKitNative.UnscheduleDevice(device, runLoop, runLoopMode);
				IoKitNative.CloseDevice(device, IntPtr.Zero);
			}
		}
		catch (Exception)
		{
		}
	}

	private void DeviceInputValue(IntPtr context, IntPtr result, IntPtr sender, IntPtr value)
	{
		try
		{
			if (disposed) return;
			long id = context.ToInt64();

			if (mouseDevices.TryGet(id, out DeviceRecord mouse))
			{
				HandleMouseInput(mouse, value);
			}
			else if (keyboardDevices.TryGet(id, out ButtonRecord keyboard))
			{
				HandleKeyboardInput(keyboard, value);
			}
			else if (joystickDevices.TryGet(id, out HidDevice joystick))
			{
				HandleJoystickInput(joystick, value);
			}
		}
		catch (Exception)
		{
		}
	}

	private void RecogniseMouseDevice(IntPtr sender, IntPtr device)
	{
		DeviceRecord mouse = new DeviceRecord(device);
		mouse.State.SetConnected(true);
		mouseDevices.SetItem(device.ToInt64(), mouse);
	}

	private void RemoveMouseDevice(IntPtr sender, long id)
	{
		mouseDevices.RemoveKey(id);
	}

	private static void HandleMouseInput(DeviceRecord mouse, IntPtr inValue)
	{
		IntPtr element = IoKitNative.GetValueElement(inValue);
		IntPtr val = IoKitNative.GetIntegerValue(inValue);

		int value = val.ToInt32();

		UsagePage usagePage = IoKitNative.GetUsagePage(element);
		int usage = IoKitNative.GetUsage(element);

		switch (usagePage)
		{
			case UsagePage.GenericDesktop:
				switch ((GenericDesktopUsage)(ushort)usage)
				{
					case GenericDesktopUsage.X:
						mouse.State.SetLocationX(mouse.State.LocationX() + value);
						return;
					case GenericDesktopUsage.Y:
						mouse.State.SetLocationY(mouse.State.LocationY() + value);
						return;
					case GenericDesktopUsage.Z:
						mouse.State.Grow(value, 0f); /* horizontal */
						return;
					case GenericDesktopUsage.Wheel:
						mouse.State.Grow(0f, value); /* vertical */
						return;
				}
				return;
			case UsagePage.Button:
				mouse.State[(GamepadButton)(usage - 1)] = value == 1;
				return;
			case UsagePage.Consumer:
				if ((ConsumerUsage)usage == ConsumerUsage.ACPan)
					mouse.State.Grow(value, 0f); /* horizontal */
				return;
		}
	}

	private void RecogniseKeyboardDevice(IntPtr sender, IntPtr device)
	{
		ButtonRecord keyboard = new ButtonRecord(device);
		keyboard.ButtonStates.MarkDirty(true);
		keyboardDevices.SetItem(device.ToInt64(), keyboard);
	}

	private void RemoveKeyboardDevice(IntPtr sender, long id)
	{
		keyboardDevices.RemoveKey(id);
	}

	private static void HandleKeyboardInput(ButtonRecord keyboard, IntPtr inValue)
	{
		IntPtr element = IoKitNative.GetValueElement(inValue);
		IntPtr val = IoKitNative.GetIntegerValue(inValue);

		int value = val.ToInt32();

		UsagePage usagePage = IoKitNative.GetUsagePage(element);
		int usage = IoKitNative.GetUsage(element);

		if (usage >= 0)
		{
			if (usagePage == UsagePage.GenericDesktop || usagePage == UsagePage.KeyboardOrKeypad)
			{
				keyboard.ButtonStates[translateUsage[usage]] = value != 0;
			}
		}
	}

	private Guid CreateDeviceGuid(IntPtr device, string name)
	{
		List<byte> bytes = new List<byte>();
		long vendorId = 0L;
		long productId = 0L;

		IntPtr vendorRef = IoKitNative.GetDeviceProperty(device, IoKitNative.VendorIdKey);
		IntPtr productRef = IoKitNative.GetDeviceProperty(device, IoKitNative.ProductIdKey);
		if (vendorRef != IntPtr.Zero)
		{
			CoreFoundation.CFNumberGetValue(vendorRef, CoreFoundation.CFNumberType.Long, out vendorId);
		}
		if (productRef != IntPtr.Zero)
		{
			CoreFoundation.CFNumberGetValue(productRef, CoreFoundation.CFNumberType.Long, out productId);
		}

		if (vendorId != 0L && productId != 0L)
		{
			bytes.AddRange(BitConverter.GetBytes(vendorId));
			bytes.AddRange(BitConverter.GetBytes(productId));
		}
		else
		{
			bytes.Add(5);
			bytes.Add(0);
			bytes.Add(0);
			bytes.Add(0);
			byte[] nameBytes = new byte[12];
			byte[] source = Encoding.UTF8.GetBytes(name ?? string.Empty);
			Array.Copy(source, nameBytes, Math.Min(source.Length, nameBytes.Length));
			bytes.AddRange(nameBytes);
		}

		byte[] guidBytes = bytes.ToArray();
		if (BitConverter.IsLittleEndian)
		{
			Array.Reverse(guidBytes, 0, 4);
			Array.Reverse(guidBytes, 4, 2);
			Array.Reverse(guidBytes, 6, 2);
		}
		return new Guid(guidBytes);
	}

	private HidDevice CreateJoystick(IntPtr sender, IntPtr device)
	{
		HidDevice joystick = null;
		IntPtr elements = IoKitNative.CopyMatchingElements(device, IntPtr.Zero, IntPtr.Zero);
		if (elements != IntPtr.Zero)
		{
			joystick = new HidDevice(device);
			IntPtr nameRef = IoKitNative.GetDeviceProperty(device, IoKitNative.ProductNameKey);
			string name = CoreFoundation.GetString(nameRef);
			Guid guid = CreateDeviceGuid(device, name);

			axisElements.Clear();
			buttonElements.Clear();
			hatElements.Clear();
			vendorElements.Clear();

			CollectElements(joystick, elements);

			axisElements.Sort();
			buttonElements.Sort();
			hatElements.Sort();
			vendorElements.Sort();

			for (int i = 0; i < Math.Min(axisElements.Count, 64); i++)
			{
				ElementUsage axis = axisElements[i];
				axis.Index = i;
				joystick.AddElement(axis);
			}

			for (int i = 0; i < Math.Min(buttonElements.Count, 64); i++)
			{
				ElementUsage button = buttonElements[i];
				button.Index = i;
				joystick.AddElement(button);
			}

			for (int i = 0; i < Math.Min(hatElements.Count, 4); i++)
			{
				ElementUsage hat = hatElements[i];
				hat.Index = i;
				joystick.AddElement(hat);
			}

			for (int i = 0; i < vendorElements.Count; i++)
			{
				ElementUsage vendorElement = vendorElements[i];
				vendorElement.Index = i;
				joystick.AddElement(vendorElement);
			}

			joystick.ProductName = name;
			joystick.InstanceId = guid;
			joystick.OutputReport.SetConnected(true);
			joystick.ElementCounts = new DeviceInfo2(axisElements.Count, buttonElements.Count, hatElements.Count, true);
		}

		CoreFoundation.CFRelease(elements);
		return joystick;
	}

	private void CollectElements(HidDevice joystick, IntPtr elementArray)
	{
		PointerBuffer elements = new PointerBuffer(elementArray);
		for (int i = 0; i < elements.Count; i++)
		{
			IntPtr element = elements[i];
			if (element == IntPtr.Zero)
				continue;

			if ((IntPtr)CoreFoundation.CFGetTypeID(element) != IoKitNative.GetElementTypeId())
				continue;

			IntPtr cookie = IoKitNative.GetElementCookie(element);
			UsagePage page = IoKitNative.GetUsagePage(element);
			int usage = IoKitNative.GetUsage(element);
			ElementType type = IoKitNative.GetElementType(element);

			if (type == ElementType.InputMisc || type == ElementType.InputButton || type == ElementType.InputAxis)
			{
				ElementUsage usageElement;
				switch (page)
				{
					case UsagePage.GenericDesktop:
						GenericDesktopUsage desktopUsage = (GenericDesktopUsage)(ushort)usage;
						if (desktopUsage >= GenericDesktopUsage.X && desktopUsage <= GenericDesktopUsage.Wheel)
						{
							usageElement = new ElementUsage(element, cookie, page, usage, 0, 0);
							if (!axisElements.Contains(usageElement))
								axisElements.Add(usageElement);
						}
						else if (desktopUsage == GenericDesktopUsage.Hatswitch)
						{
							usageElement = new ElementUsage(element, cookie, page, usage, 0, 0);
							if (!hatElements.Contains(usageElement))
								hatElements.Add(usageElement);
						}
						break;

					case UsagePage.Simulation:
						SimulationUsage simulationUsage = (SimulationUsage)(ushort)usage;
						if (simulationUsage == SimulationUsage.Rudder || simulationUsage == SimulationUsage.Throttle)
						{
							usageElement = new ElementUsage(element, cookie, page, usage, 0, 0);
							if (!axisElements.Contains(usageElement))
								axisElements.Add(usageElement);
						}
						break;

					case UsagePage.Button:
						usageElement = new ElementUsage(element, cookie, page, usage, 0, 0);
						if (!buttonElements.Contains(usageElement))
							buttonElements.Add(usageElement);
						break;

					case UsagePage.VendorDefinedStart:
						usageElement = new ElementUsage(element, cookie, page, usage, 0, 0);
						if (!vendorElements.Contains(usageElement))
							vendorElements.Add(usageElement);
						break;
				}
			}
			else if (type == ElementType.Collection)
			{
				IntPtr children = IoKitNative.GetChildren(element);
				if (children != IntPtr.Zero)
				{
					CollectElements(joystick, children);
				}
			}
		}
	}

	private HidDevice GetJoystick(int index)
	{
		return joystickDevices.GetAt(index);
	}

	private void RecogniseJoystickDevice(IntPtr sender, IntPtr device)
	{
		HidDevice joystick = CreateJoystick(sender, device);
		if (joystick != null)
		{
			joystickDevices.SetItem(device.ToInt64(), joystick);
		}
	}

	private void RemoveJoystickDevice(IntPtr sender, long id)
	{
		joystickDevices.RemoveKey(id);
	}

	private static void HandleJoystickInput(HidDevice joystick, IntPtr inValue)
	{
		IntPtr element = IoKitNative.GetValueElement(inValue);
		IntPtr cookie = IoKitNative.GetElementCookie(element);
		UsagePage usagePage = IoKitNative.GetUsagePage(element);
		int usage = IoKitNative.GetUsage(element);

		if (!joystick.ElementsByCookie.ContainsKey(cookie))
			return;

		int index;
		switch (usagePage)
		{
			case UsagePage.GenericDesktop:
				GenericDesktopUsage desktopUsage = (GenericDesktopUsage)(ushort)usage;
				if (desktopUsage >= GenericDesktopUsage.X && desktopUsage <= GenericDesktopUsage.Wheel)
				{
					short axisValue = ReadAxis(inValue, element);
					index = joystick.ElementsByCookie[cookie].Index;
					if (index >= 0 && index <= 64)
						joystick.OutputReport.SetAxis(index, axisValue);
				}
				else if (desktopUsage == GenericDesktopUsage.Hatswitch)
				{
					HatDirection direction = ReadHat(inValue, element);
					ControlId hat = (ControlId)joystick.ElementsByCookie[cookie].Index;
					if ((int)hat >= 0 && (int)hat <= 3)
						joystick.OutputReport.SetHat(hat, new AccessMode(direction));
				}
				return;

			case UsagePage.Simulation:
				SimulationUsage simulationUsage = (SimulationUsage)(ushort)usage;
				if (simulationUsage == SimulationUsage.Rudder || simulationUsage == SimulationUsage.Throttle)
				{
					short axisValue = ReadAxis(inValue, element);
					index = joystick.ElementsByCookie[cookie].Index;
					if (index >= 0 && index <= 64)
						joystick.OutputReport.SetAxis(index, axisValue);
				}
				return;

			case UsagePage.Button:
				bool pressed = ReadButton(inValue, element);
				index = joystick.ElementsByCookie[cookie].Index;
				if (index >= 0 && index <= 64)
					joystick.OutputReport.SetButton(index, pressed);
				return;
		}
	}

	private static short ReadAxis(IntPtr inValue, IntPtr element)
	{
		int max = IoKitNative.GetLogicalMax(element).ToInt32();
		int min = IoKitNative.GetLogicalMin(element).ToInt32();
		int value = IoKitNative.GetIntegerValue(inValue).ToInt32();
		return (short)MathHelper.Interpolate(value, min, max, short.MinValue, short.MaxValue);
	}

	private static bool ReadButton(IntPtr inValue, IntPtr element)
	{
		int value = IoKitNative.GetIntegerValue(inValue).ToInt32();
		return value >= 1;
	}

	private static HatDirection ReadHat(IntPtr inValue, IntPtr element)
	{
		HatDirection direction = HatDirection.Centered;
		int max = IoKitNative.GetLogicalMax(element).ToInt32();
		int min = IoKitNative.GetLogicalMin(element).ToInt32();
		int position = IoKitNative.GetIntegerValue(inValue).ToInt32() - min;
		int range = Math.Abs(max - min + 1);

		if (position >= 0)
		{
			if (range == 4)
			{
				position *= 2;
			}

			if (range == 4 || range == 8)
			{
				switch (position)
				{
					case 0: direction = HatDirection.Up; break;
					case 1: direction = HatDirection.UpRight; break;
					case 2: direction = HatDirection.Right; break;
					case 3: direction = HatDirection.DownRight; break;
					case 4: direction = HatDirection.Down; break;
					case 5: direction = HatDirection.DownLeft; break;
					case 6: direction = HatDirection.Left; break;
					case 7: direction = HatDirection.UpLeft; break;
				}
			}
		}

		return direction;
	}

	public IPointSource GetCatalog()
	{
		return this;
	}

	public IReader GetRepository()
	{
		return this;
	}

	public ILookupTable GetLogger()
	{
		return channels;
	}

	public IIndexedLookup GetConfig()
	{
		return this;
	}

	DrawingSurface IPointSource.GetPoint()
	{
		DrawingSurface state = default(DrawingSurface);
		using (SlotMap<DeviceRecord>.SlotEnumerator enumerator = mouseDevices.CreateEnumerator())
		{
			while (enumerator.MoveNext())
			{
				state.Merge(enumerator.Current.State);
			}
		}
		return state;
	}

	DrawingSurface IPointSource.GetPoint(int index)
	{
		if (mouseDevices.TryGetAt(index, out DeviceRecord mouse))
		{
			return mouse.State;
		}
		return default(DrawingSurface);
	}

	DrawingSurface IPointSource.GetOrigin()
	{
		return currentMouse;
	}

	unsafe void IPointSource.SetPoint(double x, double y)
	{
		NativeBridge.SetLocalEventsSuppressionInterval(0d);
		GridPoint location = default(GridPoint);
		if (IntPtr.Size == 8)
		{
			location.x.Value = *(IntPtr*)(&x);
			location.y.Value = *(IntPtr*)(&y);
		}
		else
		{
			float singleX = (float)x;
			float singleY = (float)y;
			location.x.Value = *(IntPtr*)(&singleX);
			location.y.Value = *(IntPtr*)(&singleY);
		}
		NativeBridge.DisplayMoveCursorToPoint(IntPtr.Zero, location);
	}

	FlagSet IReader.GetPoint()
	{
		FlagSet state = default(FlagSet);
		using (SlotMap<ButtonRecord>.SlotEnumerator enumerator = keyboardDevices.CreateEnumerator())
		{
			while (enumerator.MoveNext())
			{
				state.Merge(enumerator.Current.ButtonStates);
			}
		}
		return state;
	}

	FlagSet IReader.GetPoint(int index)
	{
		if (keyboardDevices.TryGetAt(index, out ButtonRecord keyboard))
		{
			return keyboard.ButtonStates;
		}
		return default(FlagSet);
	}

	private string GetKeyboardName(int index)
	{
		if (keyboardDevices.TryGetAt(index, out ButtonRecord keyboard))
		{
			IntPtr vendorId = IoKitNative.GetDeviceProperty(keyboard.Handle, IoKitNative.VendorIdKey);
			IntPtr productId = IoKitNative.GetDeviceProperty(keyboard.Handle, IoKitNative.ProductIdKey);
			return string.Format(StringResolver.ResolveString(-1973082175), vendorId, productId);
		}
		return string.Empty;
	}

	DeviceState IIndexedLookup.GetPoint(int index)
	{
		HidDevice joystick = GetJoystick(index);
		if (joystick != null)
		{
			return joystick.OutputReport;
		}
		return default(DeviceState);
	}

	DeviceInfo2 IIndexedLookup.GetItem(int index)
	{
		HidDevice joystick = GetJoystick(index);
		if (joystick != null)
		{
			return joystick.ElementCounts;
		}
		return default(DeviceInfo2);
	}

	Guid IIndexedLookup.GetIdentifier(int index)
	{
		HidDevice joystick = GetJoystick(index);
		if (joystick != null)
		{
			return joystick.InstanceId;
		}
		return default(Guid);
	}

	private void Dispose(bool manual)
	{
		if (!disposed)
		{
			if (manual)
			{
				if (eventSource != IntPtr.Zero)
				{
					CoreFoundation.CFRunLoopRemoveSource(runLoop, eventSource, CoreFoundation.RunLoopDefaultMode);
					CoreFoundation.CFRelease(eventSource);
					eventSource = IntPtr.Zero;
				}

				IoKitNative.RegisterDeviceMatchingHandler(manager, IntPtr.Zero, IntPtr.Zero);
				IoKitNative.RegisterDeviceRemovalHandler(manager, IntPtr.Zero, IntPtr.Zero);
				IoKitNative.UnscheduleManager(manager, runLoop, runLoopMode);

				for (int i = 0; i < Math.Max(mouseDevices.Count, 4); i++)
				{
					if (mouseDevices[i] != null)
						DeviceRemoval(IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, mouseDevices[i].Handle);
				}

				for (int i = 0; i < Math.Max(keyboardDevices.Count, 4); i++)
				{
					if (keyboardDevices[i] != null)
						DeviceRemoval(IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, keyboardDevices[i].Handle);
				}

				for (int i = 0; i < Math.Max(joystickDevices.Count, 4); i++)
				{
					if (joystickDevices[i] != null)
						DeviceRemoval(IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, joystickDevices[i].Handle);
				}

				if (manager != IntPtr.Zero)
				{
					IoKitNative.CloseManager(manager, IntPtr.Zero);
					manager = IntPtr.Zero;
				}

				if (runLoop != IntPtr.Zero)
				{
					CoreFoundation.CFRelease(runLoop);
				}
			}
			disposed = true;
		}
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	/// <summary>
	/// A mouse device and its state.
	/// </summary>
	private sealed class DeviceRecord
	{
		public IntPtr Handle;
		public DrawingSurface State;

		public DeviceRecord(IntPtr handle)
		{
			Handle = handle;
		}
	}

	/// <summary>
	/// IOKit HID imports
	/// </summary>
	private sealed class IoKitNative
	{
		#region pinvoke

		[DllImport("/System/Library/Frameworks/IOKit.framework/Versions/Current/IOKit", EntryPoint = "IOHIDManagerCreate")]
		public static extern IntPtr CreateManager(IntPtr a, IntPtr b);

		[DllImport("/System/Library/Frameworks/IOKit.framework/Versions/Current/IOKit", EntryPoint = "IOHIDManagerClose")]
		public static extern IntPtr CloseManager(IntPtr a, IntPtr b);

		[DllImport("/System/Library/Frameworks/IOKit.framework/Versions/Current/IOKit", EntryPoint = "IOHIDManagerRegisterDeviceMatchingCallback")]
		public static extern void RegisterDeviceMatchingCallback(IntPtr a, DeviceCallback b, IntPtr c);

		[DllImport("/System/Library/Frameworks/IOKit.framework/Versions/Current/IOKit", EntryPoint = "IOHIDManagerRegisterDeviceMatchingCallback")]
		public static extern void RegisterDeviceMatchingHandler(IntPtr a, IntPtr b, IntPtr c);

		[DllImport("/System/Library/Frameworks/IOKit.framework/Versions/Current/IOKit", EntryPoint = "IOHIDManagerRegisterDeviceRemovalCallback")]
		public static extern void RegisterDeviceRemovalCallback(IntPtr a, DeviceCallback b, IntPtr c);

		[DllImport("/System/Library/Frameworks/IOKit.framework/Versions/Current/IOKit", EntryPoint = "IOHIDManagerRegisterDeviceRemovalCallback")]
		public static extern void RegisterDeviceRemovalHandler(IntPtr a, IntPtr b, IntPtr c);

		[DllImport("/System/Library/Frameworks/IOKit.framework/Versions/Current/IOKit", EntryPoint = "IOHIDManagerScheduleWithRunLoop")]
		public static extern void ScheduleManager(IntPtr a, IntPtr b, IntPtr c);

		[DllImport("/System/Library/Frameworks/IOKit.framework/Versions/Current/IOKit", EntryPoint = "IOHIDManagerUnscheduleFromRunLoop")]
		public static extern void UnscheduleManager(IntPtr a, IntPtr b, IntPtr c);

		[DllImport("/System/Library/Frameworks/IOKit.framework/Versions/Current/IOKit", EntryPoint = "IOHIDManagerSetDeviceMatching")]
		public static extern void SetDeviceMatching(IntPtr a, IntPtr b);

		[DllImport("/System/Library/Frameworks/IOKit.framework/Versions/Current/IOKit", EntryPoint = "IOHIDManagerOpen")]
		public static extern IntPtr OpenManager(IntPtr a, IntPtr b);

		[DllImport("/System/Library/Frameworks/IOKit.framework/Versions/Current/IOKit", EntryPoint = "IOHIDDeviceOpen")]
		public static extern IntPtr OpenDevice(IntPtr a, IntPtr b);

		[DllImport("/System/Library/Frameworks/IOKit.framework/Versions/Current/IOKit", EntryPoint = "IOHIDDeviceClose")]
		public static extern IntPtr CloseDevice(IntPtr a, IntPtr b);

		[DllImport("/System/Library/Frameworks/IOKit.framework/Versions/Current/IOKit", EntryPoint = "IOHIDDeviceGetProperty")]
		public static extern IntPtr GetDeviceProperty(IntPtr a, IntPtr b);

		[DllImport("/System/Library/Frameworks/IOKit.framework/Versions/Current/IOKit", EntryPoint = "IOHIDDeviceConformsTo")]
		public static extern bool DeviceConformsTo(IntPtr a, UsagePage b, int c);

		[DllImport("/System/Library/Frameworks/IOKit.framework/Versions/Current/IOKit", EntryPoint = "IOHIDDeviceCopyMatchingElements")]
		public static extern IntPtr CopyMatchingElements(IntPtr a, IntPtr b, IntPtr c);

		[DllImport("/System/Library/Frameworks/IOKit.framework/Versions/Current/IOKit", EntryPoint = "IOHIDDeviceRegisterInputValueCallback")]
		public static extern void RegisterInputValueCallback(IntPtr a, InputValueCallback b, IntPtr c);

		[DllImport("/System/Library/Frameworks/IOKit.framework/Versions/Current/IOKit", EntryPoint = "IOHIDDeviceRegisterInputValueCallback")]
		public static extern void RegisterInputValueHandler(IntPtr a, IntPtr b, IntPtr c);

		[DllImport("/System/Library/Frameworks/IOKit.framework/Versions/Current/IOKit", EntryPoint = "IOHIDDeviceScheduleWithRunLoop")]
		public static extern void ScheduleDevice(IntPtr a, IntPtr b, IntPtr c);

		[DllImport("/System/Library/Frameworks/IOKit.framework/Versions/Current/IOKit", EntryPoint = "IOHIDDeviceUnscheduleFromRunLoop")]
		public static extern void UnscheduleDevice(IntPtr a, IntPtr b, IntPtr c);

		[DllImport("/System/Library/Frameworks/IOKit.framework/Versions/Current/IOKit", EntryPoint = "IOHIDValueGetElement")]
		public static extern IntPtr GetValueElement(IntPtr a);

		[DllImport("/System/Library/Frameworks/IOKit.framework/Versions/Current/IOKit", EntryPoint = "IOHIDElementGetChildren")]
		public static extern IntPtr GetChildren(IntPtr a);

		[DllImport("/System/Library/Frameworks/IOKit.framework/Versions/Current/IOKit", EntryPoint = "IOHIDElementGetCookie")]
		public static extern IntPtr GetElementCookie(IntPtr a);

		[DllImport("/System/Library/Frameworks/IOKit.framework/Versions/Current/IOKit", EntryPoint = "IOHIDValueGetIntegerValue")]
		public static extern IntPtr GetIntegerValue(IntPtr a);

		[DllImport("/System/Library/Frameworks/IOKit.framework/Versions/Current/IOKit", EntryPoint = "IOHIDValueGetScaledValue")]
		public static extern double GetScaledValue(IntPtr a, ValueScale b);

		[DllImport("/System/Library/Frameworks/IOKit.framework/Versions/Current/IOKit", EntryPoint = "IOHIDElementGetType")]
		public static extern ElementType GetElementType(IntPtr a);

		[DllImport("/System/Library/Frameworks/IOKit.framework/Versions/Current/IOKit", EntryPoint = "IOHIDElementGetTypeID")]
		public static extern IntPtr GetElementTypeId();

		[DllImport("/System/Library/Frameworks/IOKit.framework/Versions/Current/IOKit", EntryPoint = "IOHIDElementGetUsage")]
		public static extern int GetUsage(IntPtr a);

		[DllImport("/System/Library/Frameworks/IOKit.framework/Versions/Current/IOKit", EntryPoint = "IOHIDElementGetUsagePage")]
		public static extern UsagePage GetUsagePage(IntPtr a);

		[DllImport("/System/Library/Frameworks/IOKit.framework/Versions/Current/IOKit", EntryPoint = "IOHIDElementGetLogicalMax")]
		public static extern IntPtr GetLogicalMax(IntPtr a);

		[DllImport("/System/Library/Frameworks/IOKit.framework/Versions/Current/IOKit", EntryPoint = "IOHIDElementGetLogicalMin")]
		public static extern IntPtr GetLogicalMin(IntPtr a);

		/// <summary>
		/// The key for the HID device's vendor ID.
		/// </summary>
		public static readonly IntPtr VendorIdKey = CoreFoundation.CreateCFString(StringResolver.ResolveString(-1973082471));

		/// <summary>
		/// The key for a HID device's manufacturer.
		/// </summary>
		public static readonly IntPtr ManufacturerKey = CoreFoundation.CreateCFString(StringResolver.ResolveString(-1973082456));

		/// <summary>
		/// The key for the HID device's product ID.
		/// </summary>
		public static readonly IntPtr ProductIdKey = CoreFoundation.CreateCFString(StringResolver.ResolveString(-1973082555));

		/// <summary>
		/// The key for the HID device's transport type.
		/// </summary>
		public static readonly IntPtr TransportKey = CoreFoundation.CreateCFString(StringResolver.ResolveString(-1973082539));

		/// <summary>
		/// The key for the HID device's version number.
		/// </summary>
		public static readonly IntPtr VersionNumberKey = CoreFoundation.CreateCFString(StringResolver.ResolveString(-1973082527));

		/// <summary>
		/// The key for a HID device's product name.
		/// </summary>
		public static readonly IntPtr ProductNameKey = CoreFoundation.CreateCFString(StringResolver.ResolveString(-1973082500));

		/// <summary>
		/// The key for the HID device's location ID.
		/// </summary>
		public static readonly IntPtr LocationIdKey = CoreFoundation.CreateCFString(StringResolver.ResolveString(-1973082610));

		/// <summary>
		/// The key for the HID device's serial number.
		/// </summary>
		public static readonly IntPtr SerialNumberKey = CoreFoundation.CreateCFString(StringResolver.ResolveString(-1973082596));

		/// <summary>
		/// The key for the HID device's primary usage.
		/// </summary>
		public static readonly IntPtr PrimaryUsageKey = CoreFoundation.CreateCFString(StringResolver.ResolveString(-1973082570));

		/// <summary>
		/// IOHIDValueCallback
		/// </summary>
		public delegate void InputValueCallback(IntPtr context, IntPtr result, IntPtr sender, IntPtr value);

		/// <summary>
		/// IOHIDDeviceCallback
		/// </summary>
		public delegate void DeviceCallback(IntPtr context, IntPtr result, IntPtr sender, IntPtr device);

		#endregion
	}

	/// <summary>
	/// A joystick device and the elements it reports.
	/// </summary>
	private sealed class HidDevice
	{
		public IntPtr Handle;
		public string ProductName;
		public Guid InstanceId;
		public DeviceState OutputReport;
		public DeviceInfo2 ElementCounts;
		public readonly Dictionary<IntPtr, ElementUsage> ElementsByCookie = new Dictionary<IntPtr, ElementUsage>();

		public HidDevice(IntPtr handle)
		{
			Handle = handle;
		}

		public void AddElement(ElementUsage element)
		{
			if (!ElementsByCookie.ContainsKey(element.Cookie))
			{
				ElementsByCookie.Add(element.Cookie, element);
			}
		}
	}

	/// <summary>
	/// A keyboard device and its key states.
	/// </summary>
	private sealed class ButtonRecord
	{
		public IntPtr Handle;
		public FlagSet ButtonStates;

		public ButtonRecord(IntPtr handle)
		{
			Handle = handle;
		}
	}

	/// <summary>
	/// A HID element, ordered by usage and identified by its cookie.
	/// </summary>
	private sealed class ElementUsage : IComparable<ElementUsage>, IEquatable<ElementUsage>
	{
		public IntPtr DeviceRef;
		public IntPtr Cookie;
		public UsagePage UsagePage;
		public int Usage;
		public int Minimum;
		public int Maximum;
		public int LogicalMin;
		public int LogicalMax;
		public int Index;

		public ElementUsage(IntPtr deviceRef, IntPtr cookie, UsagePage usagePage, int usage, int minimum, int maximum)
		{
			DeviceRef = deviceRef;
			Cookie = cookie;
			UsagePage = usagePage;
			Usage = usage;
			Minimum = minimum;
			Maximum = maximum;
			LogicalMin = minimum;
			LogicalMax = maximum;
		}

		public int CompareTo(ElementUsage other)
		{
			return Usage.CompareTo(other.Usage);
		}

		public bool Equals(ElementUsage other)
		{
			return Cookie.Equals(other.Cookie);
		}
	}
}
