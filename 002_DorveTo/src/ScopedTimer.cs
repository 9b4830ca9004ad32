using System;
using System.Diagnostics;
using App.Views;

/// <summary>
/// Logs "Start" when constructed and "End" with the elapsed milliseconds when disposed. Meant for a
/// using block around the step being timed.
/// </summary>
sealed class ScopedTimer : IDisposable
{
    readonly ILogger2 GenericApplicationLog;
    readonly string MethodName;
    readonly LogLevel LogLevel;
    readonly Stopwatch StopwatchValue;

    public ScopedTimer(ILogger2 log, string methodName, LogLevel level = LogLevel.Verbose)
    {
        GenericApplicationLog = log;
        MethodName = methodName;
        LogLevel = level;
        // Timing starts before the start message is logged, so the time spent logging it is
        // counted.
        StopwatchValue = Stopwatch.StartNew();

        log.Log(level, null, "Start " + methodName);
    }

    public void Dispose()
    {
        GenericApplicationLog.Log(LogLevel, null, $"End {MethodName} -> {StopwatchValue.ElapsedMilliseconds}");
    }
}
