using System;

/// <summary>
/// Marks a class as a record of a web response or token, optionally with its title.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
internal sealed class ModelMarkerAttribute : Attribute
{
    public string Title { get; set; }
}
