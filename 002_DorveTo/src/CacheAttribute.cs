using System;

/// <summary>
/// Marks a member whose observable result is made once and shared. The program runs the marked member as it is written.
/// </summary>
[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
internal sealed class CacheAttribute : Attribute
{
}
