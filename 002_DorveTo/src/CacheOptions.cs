/// <summary>
/// Tests a LookupCache through Matches and Excludes, and toggles itself with SetEnabled.
/// </summary>
internal interface CacheOptions
{
    bool Matches(LookupCache cache);
    bool Excludes(LookupCache cache);
    void SetEnabled(bool enabled);
}
