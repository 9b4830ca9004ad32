/*
 * An unhandled-exception source that registers an EventWaitHandle against a native handle and lets
 * callers await shutdown.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Exception;

public interface IUnhandledExceptionRelay : IUnhandledExceptionSource
{
    void RegisterWaitHandle(IntPtr handle, EventWaitHandle waitHandle);
    Task WaitForShutdown();
}
