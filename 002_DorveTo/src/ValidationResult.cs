/*
 * Pairs a list of result items with one validation message.
 */
using System.Collections.Generic;
using DorveTo.Core.Common.Toolkit.Validation;

internal sealed class ValidationResult
{
    private readonly List<ValidationResultItem> items;
    private readonly ValidationMessage validationMessage;

    public ValidationResult(List<ValidationResultItem> items, ValidationMessage validationMessage)
    {
        // The list is stored by reference, so later changes by the caller show through GetItems.
        this.items = items;
        this.validationMessage = validationMessage;
    }

    public List<ValidationResultItem> GetItems() => items;

    public ValidationMessage ValidationMessage => validationMessage;
}
