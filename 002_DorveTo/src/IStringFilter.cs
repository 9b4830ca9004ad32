/// <summary>
/// Tests strings for a match or an exclusion, and applies one asynchronously. Filter takes an async
/// handler, an item list and a by-ref result list.
/// </summary>
internal interface IStringFilter {
    bool Matches(string value);
    bool Excludes(string value);
    System.Threading.Tasks.Task ApplyAsync(string value);
    void Filter(System.Func<System.Collections.Generic.IReadOnlyCollection<string>, System.Threading.Tasks.Task> handler, System.Collections.Generic.List<string> items, ref System.Collections.Generic.List<string> result);
}
