/*
 * Module-level attribute, applied at most once per module, carrying a single integer Value.
 */
using System;

[AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
[ModuleMarker]
internal sealed class ModuleSettingsAttribute : Attribute
{
    public readonly int Value;

    public ModuleSettingsAttribute(int value)
    {
        Value = value;
    }
}
