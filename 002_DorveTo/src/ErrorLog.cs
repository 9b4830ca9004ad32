using System;
using System.Diagnostics;
using System.Reactive.Subjects;

/// <summary>
/// Where ExceptionReporter sends the exceptions it is given (ILogSink2): each goes on to the error
/// reporter, a handled one as a warning and an unhandled one as an error; a fatal one is reported
/// and also told to those that clean up after a failure (IErrorSource). The reporter is made on the
/// first report, as DispatchedExceptionLogger makes it, not when the log is built. Where it can't be
/// made (it reads the crash reporter's key from a hidden routine), the exception is written to the
/// trace listeners instead and the caller goes on.
/// </summary>
internal sealed class ErrorLog : IErrorSource, ILogSink2
{
    private readonly Func<IErrorReporter> reporterFactory;

    private IErrorReporter reporter;

    private readonly Subject<Exception> fatalErrors = new Subject<Exception>();

    public ErrorLog(Func<IErrorReporter> reporterFactory)
    {
        this.reporterFactory = reporterFactory;
    }

    private IErrorReporter GetReporter(Exception exception)
    {
        try
        {
            return reporter ?? (reporter = reporterFactory());
        }
        catch (Exception)
        {
            Trace.WriteLine("Error not reported (no error reporter): " + exception);
            return null;
        }
    }

    IObservable<Exception> IErrorSource.ObserveErrors() => fatalErrors;

    void ILogSink2.LogException(Exception exception, bool handled) => GetReporter(exception)?.ReportWarning(exception, handled);

    void ILogSink2.LogError(Exception exception, bool handled) => GetReporter(exception)?.ReportError(exception, handled);

    void ILogSink2.LogFatal(Exception exception)
    {
        fatalErrors.OnNext(exception);
        GetReporter(exception)?.Report(exception);
    }
}
