/*
 * Rethrows an exception keeping its original stack trace; never returns normally.
 */
using System;
using System.Runtime.ExceptionServices;

static class ExceptionUnwrapper
{
    public static Exception Rethrow( Exception ex )
    {
        ExceptionDispatchInfo.Capture( ex ).Throw();

        return ex;
    }
}
