using System;

/// <summary>
/// Marks a struct whose fields are set once, when it is made.
/// </summary>
[AttributeUsage(AttributeTargets.Struct, AllowMultiple = false, Inherited = false)]
internal sealed class ImmutableStructAttribute : Attribute
{
}
