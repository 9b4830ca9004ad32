/*
 * Attaches one byte value to a class, struct, method, interface or delegate. Only one is allowed
 * per target, and derived types do not inherit it.
 */
using System;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Interface | AttributeTargets.Delegate, AllowMultiple = false, Inherited = false)]
[ModuleMarker]
internal sealed class TagAttribute : Attribute
{
	public readonly byte Tag;

	public TagAttribute(byte tag)
	{
		this.Tag = tag;
	}
}
