/*
 * Catalog entry that gets a new Guid at construction and carries two mutable flags, active and
 * locked, behind get/set methods. The name, path, application, timestamp and entries go to the
 * CatalogEntry base constructor.
 */
using System;
using System.Collections.Generic;

internal sealed class TrackedOperation : CatalogEntry
{
    private readonly Guid _id;
    private bool _isActive;
    private bool _isLocked;

    public TrackedOperation(string name, string path, ApplicationInfo application, DateTime timestamp,
        IEnumerable<IReportEntry> entries) : base(name, path, application, timestamp, entries)
    {
        _id = Guid.NewGuid();
    }

    public Guid GetId()
    {
        return _id;
    }

    public bool GetIsActive()
    {
        return _isActive;
    }

    public void SetIsActive(bool value)
    {
        _isActive = value;
    }

    public bool GetIsLocked()
    {
        return _isLocked;
    }

    public void SetIsLocked(bool value)
    {
        _isLocked = value;
    }
}
