using System;

/// <summary>
/// Carries one integer tag per module; only one may be applied.
/// </summary>
[AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
[ModuleMarker]
internal sealed class ModuleTagAttribute3 : System.Attribute
{
	public readonly int Tag;

	public ModuleTagAttribute3(int tag)
	{
		Tag = tag;
	}
}
