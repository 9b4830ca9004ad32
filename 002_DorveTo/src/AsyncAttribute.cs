using System;

/// <summary>
/// Marks a service method that returns a task and runs asynchronously. The program runs the marked member as it is written.
/// </summary>
[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
internal sealed class AsyncAttribute : Attribute
{
}
