/*
 * Holds one process-wide exception callback; Relay reads it once into a local and drops the
 * exception when none is set.
 */
using System;

internal static class ExceptionRelay
{
    private static Action<Exception> _threadExceptionCallback;

    public static void SetHandler(Action<Exception> callback)
    {
        _threadExceptionCallback = callback;
    }

    internal static void Relay(Exception ex)
    {
        Action<Exception> action = _threadExceptionCallback;
        if (action == null)
            return;
        action(ex);
    }
}
