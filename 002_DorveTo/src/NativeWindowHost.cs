using System;

/// <summary>
/// Stand-in for a native Windows window of the Windows backend (NativeModuleFactory.CreateBuilder).
/// The window class itself is not part of this source: making one throws
/// PlatformNotSupportedException, so no member of a stand-in window is ever reached.
/// </summary>
internal sealed class NativeWindowHost : UnavailableWindowHost
{
    private const string NotAvailable = "Native Windows windows are not part of this build.";

    public NativeWindowHost(int x, int y, int width, int height, string title, CreateFlags flags, ScreenCell screen)
    {
        throw new PlatformNotSupportedException(NotAvailable);
    }
}
