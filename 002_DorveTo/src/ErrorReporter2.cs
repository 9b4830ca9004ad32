using System;
using System.Windows.Threading;

/// <summary>
/// Forwards reported errors to an error sink, tagged with the current label.
/// </summary>
internal sealed class ErrorReporter2 : IErrorReporter, ILabelSetter
{
    private readonly ErrorSink sink;

    /// <summary>
    /// Starts empty, so reports made before SetLabel is called carry an empty label.
    /// </summary>
    private string label = string.Empty;

    public ErrorReporter2(ErrorSink sink)
    {
        this.sink = sink;
    }

    void IErrorReporter.ReportWarning(Exception exception, bool notifyUser)
    {
        sink.ReportWarning(exception, label, notifyUser);
    }

    void IErrorReporter.ReportError(Exception exception, bool notifyUser)
    {
        sink.ReportError(exception, label, notifyUser);
    }

    void IErrorReporter.Report(Exception exception)
    {
        // Fatal errors skip the sink and are rethrown on the dispatcher instead.
        RaiseOnDispatcher(exception);
    }

    void ILabelSetter.SetLabel(string value)
    {
        label = value;
    }

    /// <summary>
    /// Rethrows the exception, wrapped, on the current dispatcher.
    /// </summary>
    private static void RaiseOnDispatcher(Exception exception)
    {
        // Wrapping keeps the original exception as the inner exception. Throwing inside the queued
        // action raises it later on the current thread's dispatcher, not in the caller, so this
        // method returns normally. If the calling thread has no running dispatcher, the queued
        // action never runs.
        Exception wrapped = new Exception(StringResolver.ResolveString(-1973138901), exception);
        Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() => { throw wrapped; }));
    }
}
