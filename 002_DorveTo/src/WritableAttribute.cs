using System;

/// <summary>
/// Marks a member that changes the object's state. The program runs the marked member as it is written.
/// </summary>
[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
internal sealed class WritableAttribute : Attribute
{
}
