/*
 * Parameter-only attribute, applied once and not inherited, carrying a label, order and hint.
 */
using System;

[AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false, Inherited = false)]
internal sealed class ParameterMetadataAttribute : Attribute
{
    public string Label;
    public int Order;
    public string Hint;
}
