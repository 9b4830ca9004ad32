using System;

/// <summary>
/// Stand-in for a native macOS window of the macOS backend (ProviderFactory.CreateBuilder). The
/// window class itself is not part of this source: making one throws PlatformNotSupportedException,
/// so no member of a stand-in window is ever reached.
/// </summary>
internal sealed class Session : UnavailableWindowHost
{
    private const string NotAvailable = "Native macOS windows are not part of this build.";

    public Session(int x, int y, int width, int height, string title, AssemblyInfo info, CreateFlags flags, ScreenCell screen)
    {
        throw new PlatformNotSupportedException(NotAvailable);
    }
}
