using System.Collections.Concurrent;
using System.Collections.Generic;
using PropertyBag = Newtonsoft.Json.Linq.JObject;

/// <summary>
/// Holds four typed maps of named settings plus a name, and renders them as one nested description.
/// </summary>
internal sealed class TypedPropertyBag : IMetadataProvider3
{
    private readonly string __azureUrl;

    private readonly Dictionary<string, bool> __flags = new Dictionary<string, bool>();
    private readonly Dictionary<string, long> __longMembers = new Dictionary<string, long>();
    private readonly Dictionary<string, int> __intMembers = new Dictionary<string, int>();
    private readonly Dictionary<string, string> __strings = new Dictionary<string, string>();

    private TypedPropertyBag(string azureUrl)
    {
        __azureUrl = azureUrl;
    }

    /// <summary>
    /// Fills the maps in order string, int, long, flag; each one is cleared first, so the bag holds
    /// only what the settings contain at this moment.
    /// </summary>
    public static IMetadataProvider3 Create(string azureUrl, LookupCache settings)
    {
        var instance = new TypedPropertyBag(azureUrl);
        instance.AddString(settings.StringValues);
        instance.AddInt(settings.IntValues);
        instance.AddLongs(settings.LongValues);
        instance.Add(settings.FlagValues);
        return instance;
    }

    public string GetKind()
    {
        var parametersJson = new PropertyBag();
        parametersJson[StringResolver.ResolveString(-1973313265)] = Name;
        var otherParameters = new PropertyBag();
        // All four maps are merged into one nested bag, so a key present in several maps keeps the
        // value from the map copied last (strings win over ints, ints over longs, longs over
        // flags).
        foreach (var parameter in __flags)
        {
            otherParameters[parameter.Key] = parameter.Value;
        }
        foreach (var parameter in __longMembers)
        {
            otherParameters[parameter.Key] = parameter.Value;
        }
        foreach (var parameter in __intMembers)
        {
            otherParameters[parameter.Key] = parameter.Value;
        }
        foreach (var parameter in __strings)
        {
            otherParameters[parameter.Key] = parameter.Value;
        }
        // The merged values sit under one key, next to the name under another, giving a two-level
        // result.
        parametersJson[StringResolver.ResolveString(-1973323273)] = otherParameters;
        return parametersJson.ToString();

    }

    void Add(ConcurrentDictionary<string, bool> dictionary)
    {
        // Clearing first makes each call a full replacement rather than a merge with earlier
        // values.
        this.__flags.Clear();
        foreach (var page in dictionary)
        {
            this.__flags[page.Key] = page.Value;
        }
    }

    void AddLongs(ConcurrentDictionary<string, long> dictionary)
    {
        this.__longMembers.Clear();
        foreach (var page in dictionary)
        {
            this.__longMembers[page.Key] = page.Value;
        }
    }

    void AddInt(ConcurrentDictionary<string, int> dictionary)
    {
        this.__intMembers.Clear();
        foreach (var page in dictionary)
        {
            this.__intMembers[page.Key] = page.Value;
        }
    }

    void AddString(ConcurrentDictionary<string, string> dictionary)
    {
        this.__strings.Clear();
        foreach (var page in dictionary)
        {
            this.__strings[page.Key] = page.Value;
        }
    }

    /// <summary>
    /// These return the live maps, not copies, so a later fill shows through to anyone holding
    /// them.
    /// </summary>
    public IReadOnlyDictionary<string, bool> GetFlags() => this.__flags;
    public IReadOnlyDictionary<string, long> GetCounters() => this.__longMembers;
    public IReadOnlyDictionary<string, int> GetLimits() => this.__intMembers;
    public IReadOnlyDictionary<string, string> GetLabels() => this.__strings;
    

    public string Name => __azureUrl;
}
