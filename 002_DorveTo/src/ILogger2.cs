/// <summary>
/// Logging contract with Debug, Info, Warn and Error levels. Each level takes a message, or a
/// format with one argument, and every level except Error also takes an exception, with or without
/// a message.
/// </summary>
internal interface ILogger2 {
    string GetName();
    string GetSource();
    bool IsDebugEnabled();
    void Debug(string message);
    /// <summary>
    /// Format overloads take exactly one string argument, not a params array.
    /// </summary>
    void Debug(string format, string argument);
    void Debug(System.Exception exception);
    void DebugException(System.Exception exception, string message);
    void Info(string message);
    void Info(string format, string argument);
    void Info(System.Exception exception);
    void InfoException(System.Exception exception, string message);
    void Warn(string message);
    void Warn(string format, string argument);
    void Warn(System.Exception exception);
    void WarnException(System.Exception exception, string message);
    void Error(string message);
    void Error(string format, string argument);
    /// <summary>
    /// Two channels: the full message goes to one sink; the other gets only the message without
    /// its details (whether they were given).
    /// </summary>
    void InfoDetail(string message, string messageWithoutDetail);
    void WarnDetail(string message, string messageWithoutDetail);
    void Write(string message);
    /// <summary>
    /// Log and IsEnabled take an App.Views.LogLevel instead of a fixed level.
    /// </summary>
    void Log(App.Views.LogLevel level, string format, string argument);
    bool IsEnabled(App.Views.LogLevel level);
    /// <summary>
    /// StartTimer and BeginScope both return a ScopedTimer for the given level.
    /// </summary>
    ScopedTimer StartTimer(string name, App.Views.LogLevel level);
    ScopedTimer BeginScope(App.Views.LogLevel level, string format, string argument);
}
