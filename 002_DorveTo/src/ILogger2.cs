/// <summary>
/// Logger with single-argument format overloads; IsDebugEnabled lets callers avoid building
/// messages that would be dropped.
/// </summary>
internal interface ILogger2 {
    string GetName();
    string GetSource();
    bool IsDebugEnabled();
    void Debug(string message);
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
    void Log(App.Views.LogLevel level, string format, string argument);
    bool IsEnabled(App.Views.LogLevel level);
    /// <summary>
    /// The returned timer is meant to be disposed to close the timing.
    /// </summary>
    ScopedTimer StartTimer(string name, App.Views.LogLevel level);
    /// <summary>
    /// Scope object that logs at the given level; dispose it to end the scope.
    /// </summary>
    ScopedTimer BeginScope(App.Views.LogLevel level, string format, string argument);
}
