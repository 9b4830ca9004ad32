/*
 * Holds a named, described record with a provider, a creation time and a changeable list of report
 * entries. The name, description, provider and time are set once in the constructor, while the
 * list starts from the given sequence and later grows or empties through AddItem and ClearItems.
 */
using System;
using System.Collections.Generic;

internal class CatalogEntry : EntryBase
{
    private readonly DateTime creationTime;
    private readonly string _name, _description;
    private readonly ApplicationInfo _provider;
    private readonly List<IReportEntry> items = new List<IReportEntry>();

    public CatalogEntry(string name, string description, ApplicationInfo provider, DateTime creationTime, IEnumerable<IReportEntry> items)
    {
        _name = name;
        _description = description;
        _provider = provider;
        this.creationTime = creationTime;
        // A null sequence leaves the list empty instead of throwing.
        if(items != null)
        {
            GetItemList().AddRange(items);
        }
    }

    private List<IReportEntry> GetItemList()
    {
        return this.items;
    }

    public DateTime GetCreatedAt()
    {
        return this.creationTime;
    }
    public string Name => _name;
    public string Description => _description;


    public ApplicationInfo GetProvider()
    {
        return _provider;
    }
    public IEnumerable<IReportEntry> GetItems()
    {
        // Hands out the backing list itself, not a copy, so later AddItem and ClearItems calls
        // show through to callers.
        return GetItemList();
    }
    public void AddItem(IReportEntry item)
    {
        // Null and duplicate items are added as given, with no check.
        GetItemList().Add(item);
    }
    public void ClearItems()
    {
        GetItemList().Clear();
    }
}
