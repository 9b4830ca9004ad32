using System;

/// <summary>
/// Marks a member whose timing is recorded for the performance report. The program runs the marked member as it is written.
/// </summary>
[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
internal sealed class AutoPerfCallbackAttribute : Attribute
{
}
