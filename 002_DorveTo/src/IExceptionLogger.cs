using System;

/// <summary>
/// Logs exceptions through the error reporter, optionally under a message that labels them.
/// </summary>
internal interface IExceptionLogger
{
    void LogTraced(Exception exception, bool flag);

    void LogTraced(Exception exception, string message, bool flag);

    void Log(Exception exception, string message, bool flag);

    void Log(Exception exception);

    void Log(Exception exception, string message);
}
