using System;
using System.Runtime.InteropServices;

/// <summary>
/// Tells the windowing layer which platform it runs on, so that ServiceLocator and ReflectionBinder
/// pick the matching backend. The platform is found once, on registration or on the first check,
/// and kept for the life of the process.
/// </summary>
internal static class ContextRegistrar
{
    private static readonly object SyncRoot = new object();
    private static bool detected;
    private static bool windows;
    private static bool macOS;
    private static bool x11;
    private static bool linuxNoDisplay;

    /// <summary>
    /// Called once by SingletonHost with the host's options, before the first provider is chosen.
    /// </summary>
    internal static void Register(HostContext context)
    {
        if (context == null)
        {
            throw new ArgumentNullException(nameof(context));
        }
        Detect();
    }

    /// <summary>
    /// The native windowing API (NativeApi2) is not part of this source, so it is never the one
    /// in use and the operating system checks decide.
    /// </summary>
    internal static bool UsesNativeApi()
    {
        return false;
    }

    internal static bool IsWindows()
    {
        Detect();
        return windows;
    }

    internal static bool IsMacOS()
    {
        Detect();
        return macOS;
    }

    /// <summary>
    /// A Unix other than macOS with an X display to connect to (GLX and the X11 backend).
    /// </summary>
    internal static bool IsLinux()
    {
        Detect();
        return x11;
    }

    /// <summary>
    /// A Unix other than macOS without an X display: the backend drives the display itself.
    /// </summary>
    internal static bool IsNativePlatform()
    {
        Detect();
        return linuxNoDisplay;
    }

    private static void Detect()
    {
        lock (SyncRoot)
        {
            if (detected)
            {
                return;
            }
            windows = RuntimeInformation.IsOSPlatform(OSPlatform.Windows);
            macOS = RuntimeInformation.IsOSPlatform(OSPlatform.OSX);
            bool otherUnix = !windows && !macOS;
            bool hasDisplay = !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY"));
            x11 = otherUnix && hasDisplay;
            linuxNoDisplay = otherUnix && !hasDisplay;
            detected = true;
        }
    }
}
