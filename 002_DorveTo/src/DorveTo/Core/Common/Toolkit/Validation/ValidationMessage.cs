using System;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.ComponentModel;
using DorveTo.Core.Common.Toolkit.Serialization;

namespace DorveTo.Core.Common.Toolkit.Validation
{
    /// <summary>
    /// A validation message comprising ValidationLevel, ErrorCode and DisplayMessage.
    /// </summary>
    [Serializable]
    [DebuggerDisplay(@"{ErrorCode} - {DisplayMessage}")]
    public sealed partial class ValidationMessage : IEquatable<ValidationMessage>
    {
        private string? _contextInformation;

        private string? _propertyPath;

        /// <summary>
        /// Initializes a new instance of the <see cref="ValidationMessage"/> class. 
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal ValidationMessage()
        {
            // Parameterless constructor for serializers; PropertyPath starts null while the other
            // strings default to empty.
            PropertyPath = null;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ValidationMessage"/> class. 
        /// </summary>
        /// <param name="validationLevel">
        /// The validation level.
        /// </param>
        /// <param name="errorCode">
        /// The error code.
        /// </param>
        /// <param name="displayMessage">
        /// The display message.
        /// </param>
        /// <param name="displayCaption">
        /// The display caption.
        /// </param>
        /// <param name="propertyPath">
        /// The property path.
        /// </param>

        public ValidationMessage( Validationlevel validationLevel, string errorCode, string displayMessage, string displayCaption, string propertyPath )
        {
            Level = validationLevel;
            ErrorCode = errorCode;
            DisplayMessage = displayMessage;
            DisplayCaption = displayCaption;
            PropertyPath = propertyPath;
        }

        /// <summary>
        /// Copies a child message and prefixes both its code and its path. For example, prefix "A."
        /// with code "E1" gives "A.E1", and with path "X" gives "A.X". ContextInformation is
        /// carried over as well.
        /// </summary>
        public ValidationMessage( ValidationMessage childMessage, string propertyPathPrefix ) :
            this( childMessage.Level, CombineCodes( propertyPathPrefix, childMessage.ErrorCode ), childMessage.DisplayMessage, childMessage.DisplayCaption, CombinePaths( propertyPathPrefix, childMessage.PropertyPath ) )
        {
            this.ContextInformation = childMessage.ContextInformation;
        }

        private static string CombinePaths(string propertyPathPrefix, string propertyPath)
        {
            // Plain concatenation with no separator, so the prefix has to carry its own delimiter;
            // a null path gives just the prefix.
            return propertyPathPrefix + "" + propertyPath;
        }

        private static string CombineCodes(string propertyPathPrefix, string errorCode)
        {
            return propertyPathPrefix + "" + errorCode;
        }

        [DataMember( IsRequired = false )]
        public string? ContextInformation
        {
            get => _contextInformation;
            set => _contextInformation = value;
        }

        /// <summary>
        /// Gets or sets the validation Level.
        /// </summary>
        /// <value>Contains the level of this validation message.</value>
        [DataMember( IsRequired = true )]
        [DefaultValue(Validationlevel.Error)]
        public Validationlevel Level { get; set; } = Validationlevel.Error;

        /// <summary>
        /// Gets or sets the error code.
        /// </summary>
        /// <value>Contains an error code.</value>
        [DataMember( IsRequired = true )]
        public string ErrorCode { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the display message.
        /// </summary>
        /// <value>Contains the display message.</value>
        [DataMember( IsRequired = true )]
        public string DisplayMessage { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the display caption.
        /// </summary>
        /// <value>Contains the display caption.</value>
        [DataMember( IsRequired = false )]
        public string DisplayCaption { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the property path.
        /// </summary>
        /// <value>Contains the property path a validation message refers to.</value>
        [DataMember( IsRequired = true )]
        [DefaultValue(null)]
        public string? PropertyPath
        {
            get => _propertyPath;
            set => _propertyPath = value;
        }

        /// <summary>
        /// Any deserialization failure, including a type mismatch, is swallowed and returns null,
        /// so null means either no context or unreadable context.
        /// </summary>
        public TMessage? GetContextMessage<TMessage>()
            where TMessage : class
        {
            try
            {
                // Context is stored as XML text; null or empty ContextInformation returns null
                // without an exception.
                return ContextInformation.XmlDeSerializeStringToObject<TMessage>();
            }
            catch (Exception)
            {
                return default(TMessage);
            }
        }

        public void SetContextMessage<TMessage>(TMessage value)
            where TMessage : class
        {
            // A null value stores an empty string, which GetContextMessage reads back as null.
            ContextInformation = value.XmlSerializeObjectToString();
        }



        /// <summary>
        /// The error code is the exception's short type name, so identical exception types produce
        /// equal codes.
        /// </summary>
        public static ValidationMessage CreateErrorMessage(Exception exception)
        {
            var errorMessage = exception.Message;
            if (exception.InnerException != null)
            {
                // The combined text depends entirely on the format string passed in; only the
                // outer and inner messages are supplied, and deeper inner exceptions are not
                // included.
                errorMessage = string.Format("", errorMessage, exception.InnerException.Message);
            }
            return new ValidationMessage(exception.GetType().Name, errorMessage, string.Empty, string.Empty);
        }

        /// <summary>
        /// Creates the warning message.
        /// </summary>
        /// <param name="warningCode">
        /// The warning code.
        /// </param>
        /// <param name="warningMessage">
        /// The warning message.
        /// </param>
        /// <param name="warningCaption">
        /// The warning caption.
        /// </param>
        /// <returns>
        /// A <see cref="ValidationMessage"/> describing a warning.
        /// </returns>
        public static ValidationMessage CreateWarningMessage( string warningCode, string warningMessage, string warningCaption )
        {
            return new ValidationMessage( Validationlevel.Warning, warningCode, warningMessage, warningCaption, string.Empty );
        }

        /// <summary>
        /// Creates the warning message.
        /// </summary>
        /// <param name="warningMessage">
        /// The warning message.
        /// </param>
        /// <returns>
        /// A <see cref="ValidationMessage"/> describing a warning.
        /// </returns>
        public static ValidationMessage CreateWarningMessage(string warningMessage)
        {
            return new ValidationMessage( Validationlevel.Warning, string.Empty, warningMessage, string.Empty, string.Empty );
        }

        /// <summary>
        /// Determines whether [is more severe validation level] [the specified level 1].
        /// </summary>
        /// <param name="level1">
        /// The level 1.
        /// </param>
        /// <param name="level2">
        /// The level 2.
        /// </param>
        /// <returns>
        /// Returns true, if level 1 is more sever than level 2.
        /// </returns>
        public static bool IsMoreSevereValidationLevel(Validationlevel level1, Validationlevel level2)
        {
            // Relies on the numeric order of the Validationlevel enum, where a higher value is
            // more severe; reordering its members changes every severity comparison.
            return level1 > level2;
        }

        /// <summary>
        /// Returns a <see cref="String"/> that represents the current <see cref="Object"/>.
        /// </summary>
        /// <returns>
        /// A <see cref="String"/> that represents the current <see cref="Object"/>.
        /// </returns>
        public override string ToString()
        {
            // Output depends only on the format string; ToString is used as the trace text in
            // ValidationMessageList.TraceTo.
            return string.Format("", Level, ErrorCode, DisplayMessage);
        }

        #region IEquatable Members

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <returns>
        /// true if the current object is equal to the <paramref name="other"/> parameter; otherwise, false.
        /// </returns>
        /// <param name="other">An object to compare with this object.</param>
        /// <remarks>
        /// Equality does not consider ValidationContext!
        /// </remarks>
        public bool Equals(ValidationMessage other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // ContextInformation is left out, so two messages that differ only in context compare
            // equal and hash alike.
            return object.Equals(other.DisplayMessage, this.DisplayMessage) &&
                   object.Equals(other.DisplayCaption, this.DisplayCaption) &&
                   object.Equals(other.ErrorCode, this.ErrorCode) &&
                   object.Equals(other.Level, this.Level) &&
                   object.Equals(other.PropertyPath, this.PropertyPath);
        }

        /// <summary>
        /// Determines whether the specified <see cref="System.Object"/> is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object"/> to compare with this instance.</param>
        /// <returns>
        /// <c>true</c> if the specified <see cref="System.Object"/> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        /// <remarks>
        /// Equality does not consider ValidationContext!
        /// </remarks>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // Exact type check; since the class is sealed, this only excludes objects of other
            // types.
            if (obj.GetType() != typeof(ValidationMessage))
            {
                return false;
            }
            return Equals((ValidationMessage)obj);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
        /// </returns>
        public override int GetHashCode()
        {
            // Unchecked so that multiplying by 397 can wrap around instead of throwing. The fields
            // combined must stay in step with Equals.
            unchecked
            {
                var result = (DisplayMessage != null ? DisplayMessage.GetHashCode() : 0);
                result = (result * 397) ^ (DisplayCaption != null ? DisplayCaption.GetHashCode() : 0);
                result = (result * 397) ^ (ErrorCode != null ? ErrorCode.GetHashCode() : 0);
                result = (result * 397) ^ Level.GetHashCode();
                result = (result * 397) ^ (PropertyPath != null ? PropertyPath.GetHashCode() : 0);
                return result;
            }
        }

        /// <summary>
        /// Implements the operator ==.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>
        ///     The result of the operator.
        /// </returns>
        /// <remarks>
        /// Equality does not consider ValidationContext!
        /// </remarks>
        public static bool operator ==(ValidationMessage left, ValidationMessage right)
        {
            // Calls the static object.Equals, which handles null on either side before calling the
            // override, so null == null is true.
            return Equals(left, right);
        }

        /// <summary>
        /// Implements the operator !=.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>
        ///     The result of the operator.
        /// </returns>
        /// <remarks>
        /// Equality does not consider ValidationContext!
        /// </remarks>
        public static bool operator !=(ValidationMessage left, ValidationMessage right)
        {
            return !Equals(left, right);
        }

        #endregion
    }
}
