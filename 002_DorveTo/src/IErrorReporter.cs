/// <summary>
/// Reports exceptions as errors or warnings with a handled flag, or plainly.
/// </summary>
public interface IErrorReporter {
    void ReportError(System.Exception exception, bool handled);
    void ReportWarning(System.Exception exception, bool handled);
    void Report(System.Exception exception);
}
