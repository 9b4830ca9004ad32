using System;

/// <summary>
/// Stand-in for the start-up of the macOS application layer that the macOS backend (ProviderFactory)
/// and its GL contexts need. That layer is not part of this source: starting it throws
/// PlatformNotSupportedException, and it reports itself as unsupported.
/// </summary>
internal static class PlatformCheck
{
    /// <summary>
    /// Starts the macOS application layer; called once by ProviderFactory before anything else.
    /// </summary>
    internal static void Initialize()
    {
        throw new PlatformNotSupportedException("The macOS application layer is not part of this build.");
    }

    internal static bool IsSupported()
    {
        return false;
    }
}
