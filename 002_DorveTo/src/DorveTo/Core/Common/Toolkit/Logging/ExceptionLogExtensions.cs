/*
 * Formats an exception for logging as a type, message and stack trace block, then appends the same
 * text for nested exceptions by calling itself recursively.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace DorveTo.Core.Common.Toolkit.Logging
{
    /// <summary>
    /// Static class for extension methods for exceptions.
    /// </summary>
    internal static class ExceptionLogExtensions
    {
        /// <summary>
        /// Gets the exception log message.
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <returns>String describing the exception to log.</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "The API must be called in try or catch block, so the parameter cannot be null.")]
        public static string GetExceptionLogMessage(this Exception exception)
        {
            // The trailing newline ends each block, so text appended by the recursive calls below
            // starts on a fresh line.
            string message = string.Format(
                "Type: {0} Message: {1}{2}StackTrace: {3}{4}",
                exception.GetType(),
                exception.Message,
                Environment.NewLine,
                exception.StackTrace,
                Environment.NewLine);

            var aggregateException = exception as AggregateException;

            // An aggregate's inner exceptions are appended one after another with no label, and
            // its own InnerException is not followed separately.
            if (aggregateException != null)
            {
                foreach (var e in aggregateException.InnerExceptions)
                {
                    message += GetExceptionLogMessage(e);
                }
            }
            else
            {
                Exception innerException = exception.InnerException;
                // Each call adds one level, so a chain A wrapping B wrapping C gives three blocks,
                // each nested one behind an "Inner exception:" label.
                if (innerException != null)
                {
                    message += string.Format("{0}Inner exception: {1}", Environment.NewLine, innerException.GetExceptionLogMessage());
                }
            }

            return message;
        }
    }
}
