/// <summary>
/// Reports errors and warnings, each with an exception, a message and a showToUser flag.
/// </summary>
internal interface ErrorSink
{
    void ReportError(
        System.Exception exception,
        string message,
        bool showToUser);
    void ReportWarning(
        System.Exception exception,
        string message,
        bool showToUser);
}
