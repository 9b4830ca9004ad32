/*
 * Routes entry creation, attribute writes and removal to one shared IEntryStore set through
 * SetHost. Until SetHost receives a non-null store, BeginSession returns null and the other two
 * calls do nothing.
 */
using System;
using System.Collections.Generic;

internal static class HostBridge
{
    private static IEntryStore _api;

    private static IEntryStore Api()
    {
        return _api;
    }
    public static void SetHost(IEntryStore api)
    {
        _api = api;
    }
    public static EntryBase BeginSession(string path, string name, ApplicationInfo applicationInfo, DateTime date, IEnumerable<IReportEntry> entries, bool inheritParent)
    {
        // Read into a local once, so the null check and the call use the same store even if
        // SetHost replaces it in between.
        var treeItemApi = Api();
        if (treeItemApi == null)
        {
            return null;
        }

        return treeItemApi.CreateEntry(path, name, applicationInfo, date, entries, inheritParent);
    }

    public static void SetAttribute<T>(EntryBase entry, string name, T content)
    {
        var treeItemApi = Api();
        treeItemApi?.SetEntryValue<T>(entry, name, content);
    }

    public static void EndSession(EntryBase entry)
    {
        var treeItemApi = Api();
        treeItemApi?.RemoveEntry(entry);
    }
}
