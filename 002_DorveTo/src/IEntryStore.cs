/// <summary>
/// Creates, updates and removes EntryBase entries. Creation takes a name, description, application,
/// timestamp, child report entries and a shared flag, and values are set by string key with a
/// generic value type.
/// </summary>
interface IEntryStore {
    EntryBase CreateEntry(string name, string description, ApplicationInfo application, System.DateTime timestamp, System.Collections.Generic.IEnumerable<IReportEntry> entries, bool isShared);
    void SetEntryValue<T>(EntryBase entry, string key, T value);
    void RemoveEntry(EntryBase entry);
}
