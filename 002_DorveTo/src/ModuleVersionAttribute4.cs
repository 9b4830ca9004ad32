/*
 * Module-level attribute holding one integer version, allowed once per module and not inherited.
 */
using System;

[AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
[ModuleMarker]
internal sealed class ModuleVersionAttribute4 : Attribute
{
    public readonly int Version;

    public ModuleVersionAttribute4(int version)
    {
        this.Version = version;
    }
}
