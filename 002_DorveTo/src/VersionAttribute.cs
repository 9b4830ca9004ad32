/*
 * Module-level attribute carrying one integer version, set once through its constructor.
 */
using System;

[AttributeUsage(AttributeTargets.Module, Inherited = false, AllowMultiple = false)]
[ModuleMarker]
internal sealed class VersionAttribute : Attribute
{
    public readonly int Version;

    public VersionAttribute(int version)
    {
        this.Version = version;
    }
}
