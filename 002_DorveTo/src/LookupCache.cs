/// <summary>
/// Keeps an AppSettings instance alongside four public concurrent dictionaries keyed by string for
/// string, int, long and bool values. The dictionaries start empty, and nothing in this class fills
/// them from the settings.
/// </summary>
internal sealed class LookupCache
{
    private readonly AppSettings source;

    public readonly System.Collections.Concurrent.ConcurrentDictionary<string, string> StringValues = new();

    public readonly System.Collections.Concurrent.ConcurrentDictionary<string, int> IntValues = new();

    public readonly System.Collections.Concurrent.ConcurrentDictionary<string, long> LongValues = new();

    public readonly System.Collections.Concurrent.ConcurrentDictionary<string, bool> FlagValues = new();

    public LookupCache(AppSettings source)
    {
        this.source = source;
    }

    public AppSettings GetSource()
    {
        return this.source;
    }
}
