/*
 * Holds two process-wide logging switches, diagnostics and tracing, as static flags behind getter
 * and setter pairs, while the remaining members only throw NotImplementedException.
 */
using System;
using System.ComponentModel;
using App.Views;

[EditorBrowsable(EditorBrowsableState.Never)]
public sealed class LoggingSettings
{
    /// <summary>
    /// Static, so one value is shared by every caller; false until SetDiagnosticsEnabled is called.
    /// </summary>
    private static bool diagnosticsEnabled;
    private static bool tracingEnabled;

    /// <summary>
    /// Ignores its callback and always throws.
    /// </summary>
    public static void ThrowNotImplemented(ChangeNotifier2 callback)
    {
        throw new NotImplementedException(StringResolver.ResolveString(-1973396586));
    }

    /// <summary>
    /// Obsolete with error set to true makes any use of Level a compile error, and at run time both
    /// accessors throw.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Obsolete("Logging is now specified per ClientApplication.  See https://aka.ms/msal-net-3-breaking-changes and https://aka.ms/msal-net-application-configuration. ", true)]
    public static LogLevel Level
    {
        get
        {
            throw new NotImplementedException(StringResolver.ResolveString(-1973396586));
        }
        set
        {
            throw new NotImplementedException(StringResolver.ResolveString(-1973396586));
        }
    }

    public static bool GetDiagnosticsEnabled()
    {
        return diagnosticsEnabled;
    }

    public static void SetDiagnosticsEnabled(bool enabled)
    {
        diagnosticsEnabled = enabled;
    }

    public static bool GetTracingEnabled()
    {
        return tracingEnabled;
    }

    public static void SetTracingEnabled(bool enabled)
    {
        tracingEnabled = enabled;
    }
}
