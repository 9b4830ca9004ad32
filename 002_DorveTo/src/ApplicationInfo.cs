/// <summary>
/// The scope a traced operation or usage entry is recorded under.
/// </summary>
public enum ApplicationInfo
{
    Application
}
