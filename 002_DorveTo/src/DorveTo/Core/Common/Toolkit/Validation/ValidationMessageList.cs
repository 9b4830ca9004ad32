using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace DorveTo.Core.Common.Toolkit.Validation
{
    /// <summary>
    /// Provides a generic collection of <see cref="ValidationMessage"/> objects with specialized extended methods.
    /// </summary>
    [Serializable]
    public class ValidationMessageList : List<ValidationMessage>
    {
        /// <summary>
        /// Adds a new error validation message.
        /// </summary>
        /// <param name="errorCode">Contains an error code.</param>
        /// <param name="displayMessage">
        /// The display message.
        /// </param>
        /// <param name="propertyPath">
        /// The property Path.
        /// </param>
        public ValidationMessage AddError( string errorCode, string displayMessage, string propertyPath )
        {
            // This overload creates no level argument, so the error level comes from the
            // four-argument constructor; the caption is always empty.
            var validationMessage = new ValidationMessage( errorCode, displayMessage, string.Empty, propertyPath );
            Add( validationMessage );
            return validationMessage;
        }

        /// <summary>
        /// Adds a new error validation message.
        /// </summary>
        /// <param name="errorCode">
        /// The error code.
        /// </param>
        /// <param name="displayMessage">
        /// The display message.
        /// </param>
        public ValidationMessage AddError( System.Enum errorCode, string displayMessage )
        {
            // The enum member's name, not its number, becomes the error code, and the property
            // path is null.
            var validationMessage = new ValidationMessage( errorCode.ToString(), displayMessage, string.Empty, null );
            Add( validationMessage );
            return validationMessage;
        }

        /// <summary>
        /// Adds an error.
        /// </summary>
        /// <param name="exception">
        /// The exception.
        /// </param>
        public ValidationMessage AddError(Exception exception)
        {
            var errorMessage = exception.Message;
            if (exception.InnerException != null)
            {
                errorMessage = string.Format("", errorMessage, exception.InnerException.Message);
            }
            // Goes through the three-argument AddError, so the message is added once with an empty
            // property path.
            return AddError(exception.GetType().Name, errorMessage, string.Empty);
        }

        public ValidationMessage AddError(string errorCode, Exception ex)
        {
            // Only the outer message is used here; the inner exception's text is dropped.
            return AddError(errorCode, ex.Message, string.Empty);
        }

        /// <summary>
        /// Adds the warning.
        /// </summary>
        /// <param name="errorCode">
        /// The error code.
        /// </param>
        /// <param name="displayMessage">
        /// The display message.
        /// </param>
        /// <param name="propertyPath">
        /// The property Path.
        /// </param>
        public ValidationMessage AddWarning( string errorCode, string displayMessage, string propertyPath )
        {
            var validationMessage = new ValidationMessage( Validationlevel.Warning, errorCode, displayMessage, string.Empty, propertyPath );
            Add( validationMessage );
            return validationMessage;
        }

        /// <summary>
        /// Adds the warning.
        /// </summary>
        /// <param name="errorCode">
        /// The error code.
        /// </param>
        /// <param name="displayMessage">
        /// The Display Message.
        /// </param>
        public ValidationMessage AddWarning( object errorCode, string displayMessage )
        {
            // Any object serves as the code through ToString; a null errorCode throws
            // NullReferenceException.
            var validationMessage = new ValidationMessage( Validationlevel.Warning, errorCode.ToString(), displayMessage, string.Empty, null );
            Add( validationMessage );
            return validationMessage;
        }

        /// <summary>
        /// Adds an warning.
        /// </summary>
        /// <param name="exception">
        /// The exception.
        /// </param>
        public ValidationMessage AddWarning(Exception exception)
        {
            var errorMessage = exception.Message;
            if (exception.InnerException != null)
            {
                errorMessage = string.Format("", errorMessage, exception.InnerException.Message);
            }
            return AddWarning(exception.GetType().Name, errorMessage, string.Empty);
        }

        /// <summary>
        /// Adds an info.
        /// </summary>
        /// <param name="errorCode">
        /// The error code.
        /// </param>
        /// <param name="displayMessage">
        /// The display message.
        /// </param>
        /// <param name="propertyPath">
        /// The property Path.
        /// </param>
        public ValidationMessage AddInfo( string errorCode, string displayMessage, string propertyPath )
        {
            var validationMessage = new ValidationMessage( Validationlevel.Info, errorCode, displayMessage, string.Empty, propertyPath );
            Add( validationMessage );
            return validationMessage;
        }

        /// <summary>
        /// Determines whether this instance has errors.
        /// </summary>
        /// <returns>
        /// <c>true</c> if this instance has errors; otherwise, <c>false</c>.
        /// </returns>
        public bool HasErrors()
        {
            // Checks only the Error level; warnings and infos never count.
            return this.Any( validationMessage => validationMessage.Level == Validationlevel.Error );
        }

        /// <summary>
        /// Determines whether this instance has warnings.
        /// </summary>
        /// <returns>
        /// <c>true</c> if this instance has warnings; otherwise, <c>false</c>.
        /// </returns>
        public bool HasWarnings()
        {
            return this.Any( validationMessage => validationMessage.Level == Validationlevel.Warning );
        }

        /// <summary>
        /// Mosts the severe.
        /// </summary>
        /// <returns>
        /// The most severe validation message, or null if the list is empty.
        /// </returns>
        public ValidationMessage? MostSevere()
        {
            ValidationMessage? result = null;
            // The filter is evaluated lazily against the current result, so only messages more
            // severe than the best so far are yielded. An empty list returns null; among equal
            // levels, the first one wins.
            foreach (var validationMessage in this.Where( validationMessage => result == null || ValidationMessage.IsMoreSevereValidationLevel( validationMessage.Level, result.Level ) ))
            {
                result = validationMessage;
                // Stops early at Error, which the loop treats as the highest level.
                if (result.Level == Validationlevel.Error)
                    break;
            }
            return result;
        }

        /// <summary>
        /// Determines whether a rule for <paramref name="errorCode"/> and with specified <paramref name="level"/> is in this list,
        /// i.e. whether or not an <paramref name="errorCode"/> will be found with <paramref name="level"/>.
        /// </summary>
        /// <param name="errorCode">The error code.</param>
        /// <param name="level">The validation level.</param>
        /// <returns>
        ///     <c>true</c> if the specified error code and validation level is already in this list; otherwise, <c>false</c>.
        /// </returns>
        public bool ContainsRuleWithCodeAndErrorLevel(string errorCode, Validationlevel level)
        {
            // Ordinal, case-sensitive code match; the level must match exactly, not "at least".
            return this.Any( rule => rule.ErrorCode == errorCode && rule.Level == level );
        }

        /// <summary>
        /// Traces to.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        public void TraceTo(TraceSource source)
        {
            foreach (var validationMessage in this)
            {
                var messageText = validationMessage.ToString();
                // Info, Warning and Error messages are written to the source at the matching
                // trace event type.
                switch (validationMessage.Level)
                {
                    case Validationlevel.Error:
                        source.TraceEvent(TraceEventType.Error, 0, messageText);
                        break;
                    case Validationlevel.Warning:
                        source.TraceEvent(TraceEventType.Warning, 0, messageText);
                        break;
                    case Validationlevel.Info:
                        source.TraceInformation(messageText);
                        break;
                }
            }
        }

        /// <summary>
        /// Counts the errors or worse.
        /// </summary>
        /// <returns>Nr of <see cref="ValidationMessage"/> with Level errors or worse in collection.</returns>
        public int CountErrorsOrWorse()
        {
            // Counts exactly the Error level, so any level above Error would not be included
            // despite the method's name.
            return this.Count(mes => mes.Level == Validationlevel.Error);
        }

        /// <summary>
        /// Unlike the ValidationMessage(child, prefix) constructor, this adds separate code and
        /// path prefixes, keeps a null or empty child path as null rather than prefixing it, and
        /// drops ContextInformation. Returns this for chaining. Passing the list itself as
        /// childMessages throws, because adding changes the list while it is being enumerated.
        /// </summary>
        public ValidationMessageList AddChildMessages( ValidationMessageList childMessages, string errorCodePrefix, string propertyPathPrefix )
        {
            foreach (var childMessage in childMessages)
            {
                this.Add( new ValidationMessage( childMessage.Level, errorCodePrefix + "" + childMessage.ErrorCode, childMessage.DisplayMessage, childMessage.DisplayCaption, !string.IsNullOrEmpty( childMessage.PropertyPath ) ? propertyPathPrefix + "" + childMessage.PropertyPath : null ) );
            }
            return this;
        }
    }
}
