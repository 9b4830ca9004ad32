namespace DorveTo.Core.Common.Toolkit.Validation
{
    public sealed partial class ValidationMessage
    {
        /// <summary>
        /// An error message: the level is left at its default, Error.
        /// </summary>
        public ValidationMessage( string errorCode, string displayMessage, string displayCaption, string propertyPath )
        {
            ErrorCode = errorCode;
            DisplayMessage = displayMessage;
            DisplayCaption = displayCaption;
            PropertyPath = propertyPath;
        }
    }
}
