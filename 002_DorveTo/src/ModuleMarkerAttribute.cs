using System;

/// <summary>
/// Marks an attribute class that the program places on its own module.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
internal sealed class ModuleMarkerAttribute : Attribute
{
}
