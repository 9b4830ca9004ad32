/*
 * Method-only attribute, allowed once per method and not inherited, that carries name, description
 * and group text.
 */
using System;

[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
internal sealed class ExportAttribute : Attribute
{
    public string Name;
    public string Description;
    public string Group;
}
