using System;

/// <summary>
/// Marks a method that carries out a user command. The program runs the marked member as it is written.
/// </summary>
[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
internal sealed class CommandAttribute : Attribute
{
}
