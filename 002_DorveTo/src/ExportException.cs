/*
 * Carries the measurement session along with an export failure, for the handler to read back
 * through GetDetails.
 */
using System;

internal sealed class ExportException : Exception
{
    private readonly IMeasurementSession session;

    public ExportException(string message, Exception inner, IMeasurementSession session) : base(message, inner)
    {
        this.session = session;
    }

    public IMeasurementSession GetDetails() => session;
}
