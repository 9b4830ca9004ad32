using System;

/// <summary>
/// Names the label under which a member of a web response or token record is written.
/// </summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
internal sealed class ConfigurationAttribute : Attribute
{
    public ConfigurationAttribute()
    {
    }

    public ConfigurationAttribute(string label)
    {
        Label = label;
    }

    public string Label { get; set; }
}
