/*
 * Tracks pointing devices through Windows raw input and keeps one position-and-button state per
 * device for a window. Refresh lists the system's raw input devices and filters them by path,
 * block type and registry class. It registers mouse input for the window and gives each accepted
 * device a slot, stored by handle. ApplyInput decodes one raw input packet, finds the sender's
 * slot and updates its buttons, wheel and location. Slots are only ever appended, so stored
 * indices stay valid, and reads share one lock with Refresh and with the write-back in ApplyInput.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Win32;

internal sealed class HidDeviceEnumerator : IPointSource
{
    /// <summary>
    /// Window that receives the raw input; every button press captures it.
    /// </summary>
    private readonly IntPtr _windowHandle;

    /// <summary>
    /// One state per accepted device, in acceptance order; _deviceNames grows in step, and
    /// _deviceIndices maps a device handle to its position in both lists.
    /// </summary>
    private readonly List<DrawingSurface> _surfaces = new List<DrawingSurface>();

    private readonly List<String> _deviceNames = new List<String>();

    private readonly Dictionary<NativeHandle4, Int32> _deviceIndices = new Dictionary<NativeHandle4, Int32>();

    /// <summary>
    /// Guards the slot lists during refresh, merged reads and the write-back of an updated state.
    /// </summary>
    private readonly Object _syncRoot = new Object();

    /// <summary>
    /// A zero handle is rejected because registration and capture both need the window; Refresh
    /// runs at once so devices are known before the first input arrives.
    /// </summary>
    public HidDeviceEnumerator(IntPtr windowHandle)
    {
        if (windowHandle == IntPtr.Zero)
        {
            throw new ArgumentNullException(StringResolver.ResolveString(-1973087341));
        }

        this._windowHandle = windowHandle;
        this.Refresh();
    }

    /// <summary>
    /// Marks every known device as disconnected, then walks the current device list: known handles
    /// are marked connected again, and new ones must pass a chain of filters to get a slot. A
    /// device that has gone away keeps its slot, with the connected flag cleared.
    /// </summary>
    public void Refresh()
    {
        lock (this._syncRoot)
        {
            for (Int32 i = 0; i < this._surfaces.Count; i++)
            {
                // Entries are values (a default surface takes method calls without construction),
                // so each change is made on a local copy and stored back into the list.
                var surface = this._surfaces[i];
                surface.SetConnected(false);
                this._surfaces[i] = surface;
            }

            foreach (HandleInfo device in DeviceMonitor.GetDevices())
            {
                var handle = new NativeHandle4(device.Handle);
                // Known handles skip all the filters, including the registry reads, on later
                // refreshes.
                if (this._deviceIndices.ContainsKey(handle))
                {
                    var known = this._surfaces[this._deviceIndices[handle]];
                    known.SetConnected(true);
                    this._surfaces[this._deviceIndices[handle]] = known;
                    continue;
                }

                String devicePath = GetDeviceName(device);
                // A path containing the resolved substring, compared in lower case, is skipped.
                if (devicePath.ToLower().Contains(StringResolver.ResolveString(-1973087626)))
                {
                    continue;
                }

                // Only the mouse and HID block types go on; any other block type is dropped.
                if (device.Block != NativeBlock.MOUSE && device.Block != NativeBlock.HID)
                {
                    continue;
                }

                // A null key drops the device: the path was too short, had fewer than three '#'
                // parts, or has no registry key.
                RegistryKey deviceKey = OpenDeviceKey(devicePath);
                if (deviceKey == null)
                {
                    continue;
                }

                String name      = (String) deviceKey.GetValue(StringResolver.ResolveString(-1973087619));
                String className = (String) deviceKey.GetValue(StringResolver.ResolveString(-1973087734));
                // When the device key has no class name, its class id leads to a second key under
                // LocalMachine; if that key is missing the class is empty and the check below
                // rejects the device.
                if (className == null)
                {
                    String classId = (String) deviceKey.GetValue(StringResolver.ResolveString(-1973087714));
                    RegistryKey classKey = Registry.LocalMachine.OpenSubKey(
                        String.Concat(StringResolver.ResolveString(-1973087698), classId));
                    className = classKey != null
                        ? (String) classKey.GetValue(StringResolver.ResolveString(-1973087734))
                        : String.Empty;
                }

                // An unnamed device gets the resolved prefix plus the current slot count, so with
                // two slots already present the name ends in "2".
                if (String.IsNullOrEmpty(name))
                {
                    name = String.Concat(StringResolver.ResolveString(-1973087322), this._surfaces.Count.ToString());
                }
                else
                {
                    // Keeps the text after the last ';', so "a;b;Pad" gives "Pad"; with no ';'
                    // LastIndexOf returns -1 and the whole name is kept.
                    name = name.Substring(name.LastIndexOf(';') + 1);
                }

                // Only devices whose lower-cased class name equals the resolved string become
                // slots.
                if (!String.IsNullOrEmpty(className) &&
                    className.ToLower().Equals(StringResolver.ResolveString(-1973087309)) &&
                    !this._deviceIndices.ContainsKey(new NativeHandle4(device.Handle)))
                {
                    var info = new NativeHeader2();
                    Int32 size = NativeStructSizes.SixthStructSize;
                    NativeDisplay.GetRawInputDeviceInfo(device.Handle, RawInputDeviceInfoCommand.DeviceInfo, info, ref size);
                    // Registration is repeated for each accepted device.
                    RegisterDevice(this._windowHandle, name);

                    var surface = default(DrawingSurface);
                    surface.SetConnected(true);
                    this._surfaces.Add(surface);
                    this._deviceNames.Add(name);
                    // After the Add the new slot sits at Count - 1, so the handle maps to the
                    // entry just appended.
                    this._deviceIndices.Add(new NativeHandle4(device.Handle), this._surfaces.Count - 1);
                }
            }
        }
    }

    /// <summary>
    /// Returns true only when a raw input packet was read and a slot was written back; with no
    /// slots at all it returns false.
    /// </summary>
    public Boolean ApplyInput(IntPtr rawInputHandle)
    {
        Boolean applied = false;

        if (NativeDisplay.GetRawInputData(rawInputHandle, out RawInputData input) > 0)
        {
            UnionRecord mouse = input.Data.firstView;
            var handle = new NativeHandle4(input.Header.Start);
            // A handle not seen yet triggers a full Refresh, so a device connected since the last
            // refresh can get its slot.
            if (!this._deviceIndices.ContainsKey(handle))
            {
                this.Refresh();
            }

            if (this._surfaces.Count == 0)
            {
                return false;
            }

            // If the handle is still unknown after refreshing, because it was filtered out, its
            // input goes to slot 0.
            Int32 index = this._deviceIndices.ContainsKey(handle) ? this._deviceIndices[handle] : 0;
            DrawingSurface surface = this._surfaces[index];

            // Button bits map to flag indices: left 0, middle 1, right 2, fourth 3, fifth 4. Each
            // press captures the window so mouse messages keep coming to it; each release frees
            // the capture.
            if ((mouse.Payload & MouseButtonFlags.LeftButtonDown) != 0)
            {
                surface.SetFlag(0);
                NativeDisplay.SetCapture(this._windowHandle);
            }

            if ((mouse.Payload & MouseButtonFlags.LeftButtonUp) != 0)
            {
                surface.ClearFlag(0);
                NativeDisplay.ReleaseCapture();
            }

            if ((mouse.Payload & MouseButtonFlags.RightButtonDown) != 0)
            {
                surface.SetFlag(2);
                NativeDisplay.SetCapture(this._windowHandle);
            }

            if ((mouse.Payload & MouseButtonFlags.RightButtonUp) != 0)
            {
                surface.ClearFlag(2);
                NativeDisplay.ReleaseCapture();
            }

            if ((mouse.Payload & MouseButtonFlags.MiddleButtonDown) != 0)
            {
                surface.SetFlag(1);
                NativeDisplay.SetCapture(this._windowHandle);
            }

            if ((mouse.Payload & MouseButtonFlags.MiddleButtonUp) != 0)
            {
                surface.ClearFlag(1);
                NativeDisplay.ReleaseCapture();
            }

            if ((mouse.Payload & MouseButtonFlags.Button4Down) != 0)
            {
                surface.SetFlag(3);
                NativeDisplay.SetCapture(this._windowHandle);
            }

            if ((mouse.Payload & MouseButtonFlags.Button4Up) != 0)
            {
                surface.ClearFlag(3);
                NativeDisplay.ReleaseCapture();
            }

            if ((mouse.Payload & MouseButtonFlags.Button5Down) != 0)
            {
                surface.SetFlag(4);
                NativeDisplay.SetCapture(this._windowHandle);
            }

            if ((mouse.Payload & MouseButtonFlags.Button5Up) != 0)
            {
                surface.ClearFlag(4);
                NativeDisplay.ReleaseCapture();
            }

            if ((mouse.Payload & MouseButtonFlags.Wheel) != 0)
            {
                // The wheel delta in Flags is read as a signed 16-bit value and divided by 120,
                // one notch, so -240 gives -2 on the vertical axis.
                surface.Grow(0f, (Int16) mouse.Flags / 120f);
            }

            if ((mouse.Payload & MouseButtonFlags.HorizontalWheel) != 0)
            {
                surface.Grow((Int16) mouse.Flags / 120f, 0f);
            }

            // With the absolute flag, Tag and Code replace the location; otherwise they are
            // deltas, so a location of 100 plus a Tag of 5 gives 105.
            if ((mouse.Header & MouseStateFlags.MoveAbsolute) != 0)
            {
                surface.SetLocationX(mouse.Tag);
                surface.SetLocationY(mouse.Code);
            }
            else
            {
                surface.SetLocationX(surface.LocationX() + mouse.Tag);
                surface.SetLocationY(surface.LocationY() + mouse.Code);
            }

            // Only the write-back is locked; the slot was copied and changed outside the lock.
            lock (this._syncRoot)
            {
                this._surfaces[index] = surface;
                applied = true;
            }
        }

        return applied;
    }

    /// <summary>
    /// Uses two calls: the first, with no buffer, stores the required size; the second fills an
    /// unmanaged buffer of that size, which is read as an ANSI string and freed before the name is
    /// returned.
    /// </summary>
    private static String GetDeviceName(HandleInfo device)
    {
        Int32 size = 0;
        NativeDisplay.GetRawInputDeviceInfo(device.Handle, RawInputDeviceInfoCommand.DeviceName, IntPtr.Zero, ref size);
        IntPtr buffer = Marshal.AllocHGlobal(size);
        NativeDisplay.GetRawInputDeviceInfo(device.Handle, RawInputDeviceInfoCommand.DeviceName, buffer, ref size);
        String name = Marshal.PtrToStringAnsi(buffer);
        Marshal.FreeHGlobal(buffer);
        return name;
    }

    /// <summary>
    /// Drops the first four characters of the path and splits the rest on '#'. The first three
    /// parts fill the resolved registry path format under LocalMachine, so "A#B#C#D" after the
    /// prefix gives A, B and C, and D is ignored.
    /// </summary>
    private static RegistryKey OpenDeviceKey(String devicePath)
    {
        if (devicePath.Length < 4)
        {
            return null;
        }

        devicePath = devicePath.Substring(4);
        String[] parts = devicePath.Split(new Char[] { '#' });
        if (parts.Length < 3)
        {
            return null;
        }

        String path = String.Format(StringResolver.ResolveString(-1973087261), parts[0], parts[1], parts[2]);
        return Registry.LocalMachine.OpenSubKey(path);
    }

    /// <summary>
    /// Registers the generic desktop mouse usage for the window with the input-sink flag, so raw
    /// input reaches it even while it is not in the foreground.
    /// </summary>
    private static void RegisterDevice(IntPtr windowHandle, String name)
    {
        RawInputDevice[] devices =
        {
            new RawInputDevice(GenericDesktopUsage.Mouse, RawInputDeviceFlags.INPUTSINK, windowHandle)
        };
        NativeDisplay.RegisterRawInputDevices(devices, 1, NativeStructSizes.FourthStructSize);
    }

    /// <summary>
    /// Folds every slot, connected or not, into one default state through Merge, giving a combined
    /// view of all devices.
    /// </summary>
    public DrawingSurface GetPoint()
    {
        lock (this._syncRoot)
        {
            var combined = default(DrawingSurface);
            foreach (DrawingSurface surface in this._surfaces)
            {
                combined.Merge(surface);
            }

            return combined;
        }
    }

    /// <summary>
    /// An index at or beyond the slot count returns a default state instead of throwing.
    /// </summary>
    public DrawingSurface GetPoint(Int32 index)
    {
        lock (this._syncRoot)
        {
            if (this._surfaces.Count > index)
            {
                return this._surfaces[index];
            }

            return default(DrawingSurface);
        }
    }

    /// <summary>
    /// Moves the system cursor; the casts truncate toward zero, so 10.9 becomes 10.
    /// </summary>
    public void SetPoint(Double x, Double y)
    {
        NativeDisplay.SetCursorPos((Int32) x, (Int32) y);
    }

    /// <summary>
    /// Returns the merged state of all devices, with its location replaced by the current system
    /// cursor position.
    /// </summary>
    public DrawingSurface GetOrigin()
    {
        var cursor = default(NativeHeader);
        NativeDisplay.GetCursorPos(ref cursor);
        DrawingSurface point = this.GetPoint();
        point.SetLocationX(cursor.X);
        point.SetLocationY(cursor.Y);
        return point;
    }
}
