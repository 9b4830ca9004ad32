/// <summary>
/// Marks a module with a single integer revision, read from Revision; at most once per module.
/// </summary>
[System.AttributeUsageAttribute(System.AttributeTargets.Module, AllowMultiple = false, Inherited = false), ModuleMarkerAttribute]
internal sealed class RevisionAttribute :
    System.Attribute
{
    
    public readonly int Revision;

    
    public RevisionAttribute(int revision)
    {
        Revision = revision;
    }
}
