using System;

/// <summary>
/// Where ExceptionReporter sends the exceptions it is given.
/// </summary>
internal interface ILogSink2
{
    void LogException(Exception exception, bool handled);

    void LogError(Exception exception, bool handled);

    void LogFatal(Exception exception);
}
