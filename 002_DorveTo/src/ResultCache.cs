/*
 * Keeps OpenResult entries in one static, thread-safe dictionary keyed by hash string, shared by
 * every ResultCache instance.
 */
using System.Collections.Concurrent;

internal sealed class ResultCache : IEntryStore3
{
    private static readonly ConcurrentDictionary<string, OpenResult> Repository = new ConcurrentDictionary<string, OpenResult>();

    public OpenResult FindEntry(string hashKey, ILogger2 log)
    {
        // A missing key leaves the result null; the log records the key and whether a hit
        // occurred.
        Repository.TryGetValue(hashKey, out var customer);
        log.Info(string.Format(StringResolver.ResolveString(-1973319428), hashKey, customer != null));
        return customer;
    }

    public void SaveEntry(string hashKey, OpenResult customer)
    {
        // Last write wins: an existing entry for the key is replaced.
        Repository.AddOrUpdate(hashKey, customer, (h, c) => customer);
    }

    public void ClearEntries()
    {
        Repository.Clear();
    }
}
