using DorveTo.Core.Common.Toolkit.Validation;

internal sealed class OpenValidation
{
    private readonly ValidationMessage validationMessage;
    private readonly bool isValid;

    public OpenValidation(ValidationMessage validationMessage, bool isValid)
    {
        this.validationMessage = validationMessage;
        this.isValid = isValid;
    }

    public static OpenValidation Empty()
    {
        return new OpenValidation(null, false);
    }

    public ValidationMessage ValidationMessage
    {
        get
        {
            return this.validationMessage;
        }
    }

    public bool IsValid()
    {
        return this.isValid;
    }
}
