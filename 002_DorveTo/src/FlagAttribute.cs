/// <summary>
/// Attribute allowed on any target, carrying two public boolean fields.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.All)]
internal sealed class FlagAttribute : System.Attribute {
    public bool Enabled;
    public bool Inherit;
}
