/*
 * Tells whether an exception's HResult equals either of two fixed codes.
 */
using System;

internal static class IoExceptionFilter
{
    public static bool IsIgnorableIoException(Exception exception)
    {
        return exception.HResult == -2147024857 || exception.HResult == -2147024784;
    }
}
