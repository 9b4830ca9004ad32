using System;

/// <summary>
/// Marks a method that runs on the user-interface thread. The program runs the marked member as it is written.
/// </summary>
[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
internal sealed class UIThreadAttribute : Attribute
{
}
