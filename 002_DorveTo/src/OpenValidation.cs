using DorveTo.Core.Common.Toolkit.Validation;

internal sealed class OpenValidation
{
    private readonly ValidationMessage validationMessage;
    private readonly bool isCanceled;

    public OpenValidation(ValidationMessage validationMessage, bool isCanceled)
    {
        this.validationMessage = validationMessage;
        this.isCanceled = isCanceled;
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

    public bool GetIsCanceled()
    {
        return this.isCanceled;
    }
}
