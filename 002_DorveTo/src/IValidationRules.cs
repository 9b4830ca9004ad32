/*
 * Validates string input with caller-supplied double predicates and returns a ValidationMessage,
 * either for one value, optionally named, or for an indexed array checked alongside a horizontal
 * or compound coordinate system.
 */
using System;
using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.Common.Toolkit.Validation;

internal interface IValidationRules
{
    ValidationMessage ValidateHorizontal(string[] values, string name, HorizontalCoordinateSystem system, int index, Func<double, bool> isValid);
    ValidationMessage ValidateCompound(string[] values, string name, CompoundCoordinateSystem system, int index, Func<double, bool> isValid);
    ValidationMessage ValidateValue(string value, Func<double, bool> isValid);
    ValidationMessage ValidateNamedValue(string value, string name, Func<double, bool> isValid);
}
