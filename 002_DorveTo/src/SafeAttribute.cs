using System;

/// <summary>
/// Marks a member that may be called from any thread. The program runs the marked member as it is written.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
internal sealed class SafeAttribute : Attribute
{
}
