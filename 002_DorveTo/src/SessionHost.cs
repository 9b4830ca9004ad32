/*
 * Creates four service objects at construction and hands them out through interface-typed getters;
 * every call returns the same instance.
 */
using System;

internal sealed class SessionHost : ISessionScope, IDisposable
{
    private readonly OverlayWindow catalog = new OverlayWindow();
    private readonly KeyStateTable repository = new KeyStateTable();
    private readonly CacheFileWatcher config = new CacheFileWatcher();
    private readonly ILookupTable logger = new ChannelStateBuilder();

    internal SessionHost()
    {
    }

    public IPointSource GetCatalog()
    {
        return catalog;
    }

    public IReader GetRepository()
    {
        return repository;
    }

    public ILookupTable GetLogger()
    {
        return logger;
    }

    public IIndexedLookup GetConfig()
    {
        return config;
    }

    public void Dispose()
    {
        // Only the CacheFileWatcher is disposed here; the other three fields are left as they are.
        config.Dispose();
    }
}
