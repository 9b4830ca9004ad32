/*
 * Forwards exception logging calls to an error reporter, first setting a label from the message
 * when one is given. The reporter and label setter come from factories that run on first use, and
 * every entry point carries PostSharp's Dispatched aspect, so each call goes through its
 * dispatcher rather than running directly on the caller.
 */
using System;
using PostSharp.Patterns.Threading;

internal sealed class DispatchedExceptionLogger : IExceptionLogger
{
    private readonly Func<IErrorReporter> errorReporterFactory;
    private readonly Func<ILabelSetter> labelSetterFactory;
    private IErrorReporter errorReporter;
    private ILabelSetter labelSetter;

    public DispatchedExceptionLogger(Func<IErrorReporter> errorReporterFactory, Func<ILabelSetter> labelSetterFactory)
    {
        this.errorReporterFactory = errorReporterFactory;
        this.labelSetterFactory = labelSetterFactory;
    }

    private IErrorReporter GetErrorReporter()
    {
        // The factory runs only when the field is still null, so a null result is not cached and
        // the factory runs again on the next call.
        return errorReporter ?? (errorReporter = errorReporterFactory());
    }

    private ILabelSetter GetLabelSetter()
    {
        return labelSetter ?? (labelSetter = labelSetterFactory());
    }

    [Dispatched]
    void IExceptionLogger.LogTraced(Exception exception, bool flag)
    {
        // LogTraced overloads call ReportWarning, Log with a message calls ReportError, and the
        // other Log overloads call Report.
        GetErrorReporter().ReportWarning(exception, flag);
    }

    [Dispatched]
    void IExceptionLogger.LogTraced(Exception exception, string message, bool flag)
    {
        // The label is set before the report call.
        GetLabelSetter().SetLabel(message);
        GetErrorReporter().ReportWarning(exception, flag);
    }

    [Dispatched]
    void IExceptionLogger.Log(Exception exception, string message, bool flag)
    {
        GetLabelSetter().SetLabel(message);
        GetErrorReporter().ReportError(exception, flag);
    }

    [Dispatched]
    void IExceptionLogger.Log(Exception exception)
    {
        GetErrorReporter().Report(exception);
    }

    [Dispatched]
    void IExceptionLogger.Log(Exception exception, string message)
    {
        GetLabelSetter().SetLabel(message);
        GetErrorReporter().Report(exception);
    }
}
