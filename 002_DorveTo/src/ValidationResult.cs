using System.Collections.Generic;
using DorveTo.Core.Common.Toolkit.Validation;

internal sealed class ValidationResult
{
    private readonly List<zj> items;
    private readonly ValidationMessage validationMessage;

    public ValidationResult(List<zj> items, ValidationMessage validationMessage)
    {
        this.items = items;
        this.validationMessage = validationMessage;
    }

    public List<zj> GetItems() => items;

    public ValidationMessage ValidationMessage => validationMessage;
}
