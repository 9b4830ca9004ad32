/// <summary>
/// Reports its TraceLevel and writes a message with a level and an exception.
/// </summary>
internal interface ITraceWriter
{
    System.Diagnostics.TraceLevel GetLevel();
    void Write(
        System.Diagnostics.TraceLevel level,
        string message,
        System.Exception exception);
}
