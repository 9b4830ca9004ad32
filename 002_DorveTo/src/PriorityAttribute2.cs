/*
 * Marks a module, at most once, with the integer Priority passed as version.
 */
using System;

[AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
[ModuleMarker]
internal sealed class PriorityAttribute2 : Attribute
{
    public readonly int Priority;
    public PriorityAttribute2(int version)
    {
        this.Priority = version;
    }
}
