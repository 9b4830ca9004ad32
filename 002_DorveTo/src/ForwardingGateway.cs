using System;
using System.Collections.Generic;

/// <summary>
/// The store that HostBridge hands usage events to: each call goes on to the usage stream.
/// </summary>
internal sealed class ForwardingGateway : IEntryStore
{
    private readonly IBooStream stream;

    public ForwardingGateway(IBooStream stream)
    {
        this.stream = stream;
    }

    EntryBase IEntryStore.CreateEntry(string name, string description, ApplicationInfo application, DateTime timestamp, IEnumerable<IReportEntry> entries, bool isShared)
        => stream.OpenProject(name, description, application, timestamp, entries, isShared);

    void IEntryStore.SetEntryValue<T>(EntryBase entry, string key, T value) => stream.SetProjectValue(entry, key, value);

    void IEntryStore.RemoveEntry(EntryBase entry) => stream.CloseProject(entry);
}
