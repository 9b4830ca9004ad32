namespace DorveTo.Core.Common.Domain.Exception
{
    using System;

    /// <summary>
    /// Lets components observe exceptions that nothing else caught.
    /// </summary>
    public interface IUnhandledExceptionSource
    {
        /// <summary>
        /// Subscribe to receive notifications of any unhandled exceptions. 
        /// </summary>
        IObservable<Exception> UnhandledExceptionObservable { get; }
    }
}
