/// <summary>
/// Marks a module with a single integer build number, read from BuildNumber; at most once per
/// module.
/// </summary>
[System.AttributeUsageAttribute(System.AttributeTargets.Module, AllowMultiple = false, Inherited = false), ModuleMarkerAttribute]
internal sealed class BuildNumberAttribute :
    System.Attribute
{
    
    public readonly int BuildNumber;
    
    public BuildNumberAttribute(int buildNumber)
    {
        BuildNumber = buildNumber;
    }
}
