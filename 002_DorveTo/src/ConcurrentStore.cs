using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Entries are grouped by a namespace key, then by the entry's string key; both levels are
/// concurrent dictionaries.
/// </summary>
internal sealed class ConcurrentStore : CacheStoreBase
{
    /// <summary>
    /// Concurrency level 1 and initial capacity 1 keep the outer map small.
    /// </summary>
    internal readonly ConcurrentDictionary<string, ConcurrentDictionary<string, CacheEntry2>> Entries = new ConcurrentDictionary<string, ConcurrentDictionary<string, CacheEntry2>>(1, 1);

    public ConcurrentStore(ILogger2 context)
      : base(context)
    {
    }

    public override void Store(CacheEntry2 symbol)
    {
        string key = symbol.GetId().ToString();
        // The inner dictionary passed to GetOrAdd is created on every call even when the namespace
        // exists; a second Store with the same key replaces the entry.
        this.Entries.GetOrAdd(symbol.GetStore(), new ConcurrentDictionary<string, CacheEntry2>())[key] = symbol;
    }

    public override CacheEntry2 Find(ResourceKey id)
    {
        ConcurrentDictionary<string, CacheEntry2> dictionary;
        this.Entries.TryGetValue(id.GetVersion2(), out dictionary);
        CacheEntry2 symbol = null;
        // A missing namespace or key both yield null.
        dictionary?.TryGetValue(id.ToString(), out symbol);
        return symbol;
    }

    public override void Remove(ResourceKey id)
    {
        ConcurrentDictionary<string, CacheEntry2> dictionary;
        this.Entries.TryGetValue(id.GetVersion2(), out dictionary);
        CacheEntry2 symbol;
        // Reports through ErrorHelper when the namespace or the entry is absent; nothing is thrown
        // here.
        if (dictionary == null || !dictionary.TryRemove(id.ToString(), out symbol))
            ErrorHelper.InfoDetail(string.Format(StringResolver.ResolveString(-1973410014), (object)id), StringResolver.ResolveString(-1973413642));
    }

    public override IReadOnlyList<CacheEntry2> ListEntries(string nameSpace = null)
    {
        // A null or empty namespace lists every entry across all namespaces; the result is a copy,
        // not a live view.
        if (string.IsNullOrEmpty(nameSpace))
            return this.Entries.SelectMany(pair => pair.Value).Select(pair => pair.Value).ToList();
        ConcurrentDictionary<string, CacheEntry2> dictionary;
        this.Entries.TryGetValue(nameSpace, out dictionary);
        // An unknown namespace gives an empty list rather than null.
        return dictionary?.Select(pair => pair.Value).ToList() ?? new List<CacheEntry2>();
    }

    public override void Clear()
    {
        this.Entries.Clear();
        base.Clear();
    }
}
