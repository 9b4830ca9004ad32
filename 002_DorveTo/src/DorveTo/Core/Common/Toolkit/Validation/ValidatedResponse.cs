/*
 * Carries a list of validation messages and reports whether it holds errors or warnings by asking
 * that list.
 */
using System;

namespace DorveTo.Core.Common.Toolkit.Validation
{
    [Serializable]
    internal class ValidatedResponse
    {
        private ValidationMessageList? _validationMessages = new ValidationMessageList();

        public ValidatedResponse()
            : base()
        {
        }

        public ValidationMessageList ValidationResult
        {
            // Null may be assigned, but the next read replaces it with a new empty list, so this
            // never returns null.
            get { return _validationMessages ?? (_validationMessages = new ValidationMessageList()); }
            set { _validationMessages = value; }
        }

        public bool HasErrors()
        {
            return ValidationResult.HasErrors();
        }

        public bool HasWarnings()
        {
            return ValidationResult.HasWarnings();
        }
    }
}
