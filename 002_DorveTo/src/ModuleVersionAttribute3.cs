/*
 * Module-level attribute, applied at most once per module, carrying one integer version.
 */
using System;

[AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
[ModuleMarker]
internal sealed class ModuleVersionAttribute3 : Attribute
{
    public readonly int Version;

    public ModuleVersionAttribute3(int version)
    {
        Version = version;
    }
}
