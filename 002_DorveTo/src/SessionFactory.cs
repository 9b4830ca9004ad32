using System;
using System.Diagnostics;
using System.Globalization;
using App.Views;

/// <summary>
/// The logger of one sign-in session: each line carries the session id, and goes to the trace
/// listeners when the session asked for platform logging; otherwise the lines are dropped.
/// </summary>
internal sealed class SessionFactory : ILogger2
{
    private readonly Guid _sessionId;

    private readonly bool _toPlatform;

    private SessionFactory(Guid sessionId, bool toPlatform)
    {
        _sessionId = sessionId;
        _toPlatform = toPlatform;
    }

    public static ILogger2 Create(Guid sessionId, ConnectionSettings settings, bool toPlatform)
    {
        return new SessionFactory(sessionId, toPlatform);
    }

    public string GetName() => nameof(SessionFactory);

    public string GetSource() => _sessionId.ToString();

    public bool IsDebugEnabled() => IsEnabled(LogLevel.Verbose);

    public bool IsEnabled(LogLevel level) => _toPlatform;

    public void Log(LogLevel level, string format, string argument)
    {
        if (!IsEnabled(level))
        {
            return;
        }
        string message = format == null ? argument : string.Format(CultureInfo.InvariantCulture, format, argument);
        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} [{1}] {2}", _sessionId, level, message));
    }

    public void Debug(string message) => Log(LogLevel.Verbose, null, message);

    public void Debug(string format, string argument) => Log(LogLevel.Verbose, format, argument);

    public void Debug(Exception exception) => Log(LogLevel.Verbose, null, exception?.ToString());

    public void DebugException(Exception exception, string message) => Log(LogLevel.Verbose, null, message + Environment.NewLine + exception);

    public void Info(string message) => Log(LogLevel.Info, null, message);

    public void Info(string format, string argument) => Log(LogLevel.Info, format, argument);

    public void Info(Exception exception) => Log(LogLevel.Info, null, exception?.ToString());

    public void InfoException(Exception exception, string message) => Log(LogLevel.Info, null, message + Environment.NewLine + exception);

    public void Warn(string message) => Log(LogLevel.Warning, null, message);

    public void Warn(string format, string argument) => Log(LogLevel.Warning, format, argument);

    public void Warn(Exception exception) => Log(LogLevel.Warning, null, exception?.ToString());

    public void WarnException(Exception exception, string message) => Log(LogLevel.Warning, null, message + Environment.NewLine + exception);

    public void Error(string message) => Log(LogLevel.Error, null, message);

    public void Error(string format, string argument) => Log(LogLevel.Error, format, argument);

    public void InfoDetail(string message, string messageWithoutDetail) => LogDetail(LogLevel.Info, message, messageWithoutDetail);

    public void WarnDetail(string message, string messageWithoutDetail) => LogDetail(LogLevel.Warning, message, messageWithoutDetail);

    public void Write(string message) => Log(LogLevel.Info, null, message);

    /// <summary>
    /// The full message goes to the trace listeners (when the session logs to the platform); the
    /// debug output gets only the message without its details.
    /// </summary>
    private void LogDetail(LogLevel level, string message, string messageWithoutDetail)
    {
        Log(level, null, message);
        System.Diagnostics.Debug.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} [{1}] {2}", _sessionId, level, messageWithoutDetail));
    }

    public ScopedTimer StartTimer(string name, LogLevel level) => new ScopedTimer(this, name, level);

    public ScopedTimer BeginScope(LogLevel level, string format, string argument)
    {
        return new ScopedTimer(this, format == null ? argument : string.Format(CultureInfo.InvariantCulture, format, argument), level);
    }
}
