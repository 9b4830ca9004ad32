using System;

/// <summary>
/// Marks a property that exposes an observable stream. The program runs the marked member as it is written.
/// </summary>
[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
internal sealed class ReactiveAttribute : Attribute
{
}
