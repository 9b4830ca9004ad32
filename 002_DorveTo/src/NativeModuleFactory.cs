using System;
using System.Runtime.InteropServices;

/// <summary>
/// Loads the native display module on start and hands out native windows, contexts and input
/// devices.
/// </summary>
internal class NativeModuleFactory : FallbackServiceBase
{
    private DeviceMonitor _deviceMonitor;

    private static IntPtr _moduleHandle;

    private readonly object _deviceMonitorLock = new object();

    public NativeModuleFactory()
    {
        // Major versions of 4 or lower are refused before any native load.
        if (Environment.OSVersion.Version.Major <= 4)
        {
            throw new PlatformNotSupportedException(StringResolver.ResolveString(-1973084232));
        }

        // The module is loaded before display setup because the handle is read through a static
        // accessor that other code can use.
        LoadModule();

        if (Environment.OSVersion.Version.Major >= 6)
        {
            if (SingletonHost.GetInitialContext().IsEnabled())
            {
                NativeDisplay.Initialize();
            }
        }
    }

    internal static IntPtr GetModuleHandle()
    {
        return _moduleHandle;
    }

    private static void SetModuleHandle(IntPtr moduleHandle)
    {
        _moduleHandle = moduleHandle;
    }

    private static void LoadModule()
    {
        // The handle is static, so each new instance loads the module again and replaces the
        // stored handle.
        SetModuleHandle(NativeDisplay.LoadLibrary(StringResolver.ResolveString(-1973084305)));

        if (GetModuleHandle() == IntPtr.Zero)
        {
            // The Win32 error code is read right after the load fails so no other call overwrites
            // it.
            throw new ApplicationException(string.Format(StringResolver.ResolveString(-1973084294), StringResolver.ResolveString(-1973084305), Marshal.GetLastWin32Error()));
        }
    }

    public override IWindowHost CreateBuilder(int x, int y, int width, int height, string title, AssemblyInfo assemblyInfo, CreateFlags flags, ScreenCell screenCell)
    {
        return new NativeWindowHost(x, y, width, height, title, flags, screenCell);
    }

    public override ICoordinateConverter GetCoordinateConverter()
    {
        return new DisplayWatcher();
    }

    public override IBinding Bind(AssemblyInfo assemblyInfo, INativeHandleHolder handleHolder, IBinding sharedBinding, bool isDirect, int major, int minor, CommandOptions options)
    {
        return new NativeStyledShape(assemblyInfo, (NativeHandleHolder)handleHolder, sharedBinding, major, minor, options);
    }

    public override IBinding BindAlt(NativeHandle4 handle, INativeHandleHolder handleHolder, IBinding sharedBinding, bool isDirect, int major, int minor, CommandOptions options)
    {
        return new NativeStyledShape(handle, (NativeHandleHolder)handleHolder, sharedBinding, major, minor, options);
    }

    public override Factories.ObservationSet GetWriter()
    {
        // Each call wraps whichever GL context is current on the calling thread.
        return () => new NativeHandle4(WglInterop.wglGetCurrentContext());
    }

    public override IReader GetReader()
    {
        return GetDeviceMonitor().GetKeyboard();
    }

    public override IPointSource GetPointSource()
    {
        return GetDeviceMonitor().GetMouse();
    }

    public override ILookupTable GetContext()
    {
        return new ChannelStateBuilder();
    }

    public override IIndexedLookup GetSession()
    {
        return GetDeviceMonitor().GetHid();
    }

    /// <summary>
    /// Created lazily under a lock so keyboard, mouse and HID share one monitor.
    /// </summary>
    private DeviceMonitor GetDeviceMonitor()
    {
        lock (_deviceMonitorLock)
        {
            if (_deviceMonitor == null)
            {
                _deviceMonitor = new DeviceMonitor();
            }

            return _deviceMonitor;
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (IsDisposed)
        {
            return;
        }

        if (disposing)
        {
            // Disposed only on an explicit dispose and then cleared, so a second dispose does
            // nothing.
            var deviceMonitor = _deviceMonitor;

            if (deviceMonitor != null)
            {
                deviceMonitor.Dispose();
                _deviceMonitor = null;
            }
        }

        base.Dispose(disposing);
    }
}
