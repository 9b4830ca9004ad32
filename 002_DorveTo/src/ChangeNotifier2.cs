/// <summary>
/// Delegate that reports a message with a log level and a notify flag.
/// </summary>
public delegate void ChangeNotifier2(App.Views.LogLevel level, string message, bool notify);
