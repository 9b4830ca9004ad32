/// <summary>
/// A record of the sign-in cache: the store it belongs to, the key it is kept under and the format
/// of what it holds.
/// </summary>
internal sealed class CacheEntry2
{
    private readonly string _store;

    private readonly ResourceKey _key;

    private readonly string _format;

    public CacheEntry2(string store, ResourceKey key, string format)
    {
        _store = store;
        _key = key;
        _format = format;
    }

    public ResourceKey GetId() => _key;

    public string GetFormat() => _format;

    /// <summary>
    /// The store the record belongs to.
    /// </summary>
    public string GetStore() => _store;
}
