using System;
using System.Reactive.Subjects;

/// <summary>
/// Where ExceptionReporter sends the exceptions it is given (ILogSink2): each goes on to the error
/// reporter, a handled one as a warning and an unhandled one as an error; a fatal one is reported
/// and also told to those that clean up after a failure (IErrorSource).
/// </summary>
internal sealed class ErrorLog : IErrorSource, ILogSink2
{
    private readonly IErrorReporter reporter;

    private readonly Subject<Exception> fatalErrors = new Subject<Exception>();

    public ErrorLog(IErrorReporter reporter)
    {
        this.reporter = reporter;
    }

    IObservable<Exception> IErrorSource.ObserveErrors() => fatalErrors;

    void ILogSink2.LogException(Exception exception, bool handled) => reporter.ReportWarning(exception, handled);

    void ILogSink2.LogError(Exception exception, bool handled) => reporter.ReportError(exception, handled);

    void ILogSink2.LogFatal(Exception exception)
    {
        fatalErrors.OnNext(exception);
        reporter.Report(exception);
    }
}
