/*
 * Marks a module with one integer priority, at most once and never inherited.
 */
using System;

[AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
[ModuleMarker]
internal sealed class PriorityAttribute : Attribute
{
    public readonly int Priority;

    public PriorityAttribute(int priority)
    {
        Priority = priority;
    }
}
