/*
 * Holds the mutable state of one import session: a random Guid id fixed at construction, optional
 * position, ordinal and approval values, two timestamps, three flags and a list of catalog
 * entries. Every member is a plain getter or setter with no validation, so any rules between the
 * values are left to callers.
 */
using System;
using System.Collections.Generic;

internal sealed class ImportSession
{
    private readonly Guid _id;
    private int? _position;
    private int? _ordinal;
    private bool? _approval;
    private readonly DateTime _createdUtc;
    private DateTime _lastUpdated;
    private bool _isCompleted;
    private bool _isFlagged;
    private bool _isLocked;
    private readonly ICollection<CatalogEntry> _boxes = new List<CatalogEntry>();

    public ImportSession(DateTime creationTime)
    {
        _id = Guid.NewGuid();
        // Stored exactly as passed; its DateTimeKind is neither checked nor converted.
        _createdUtc = creationTime;
        // Last-updated starts at the current UTC time, so it can differ from the creation time the
        // caller supplies.
        SetLastUpdated(DateTime.UtcNow);
        SetCompleted(false);
    }

    public Guid GetId()
    {
        return _id;
    }

    public (Guid, string)? OwnerKey { get; set; }

    public int? GetPosition()
    {
        return _position;
    }

    public void SetPosition(int? position)
    {
        _position = position;
    }

    public int? GetOrdinal()
    {
        return _ordinal;
    }

    public void SetOrdinal(int? ordinal)
    {
        _ordinal = ordinal;
    }

    public bool? GetApproval()
    {
        return _approval;
    }

    public void SetApproval(bool? approval)
    {
        _approval = approval;
    }

    public DateTime GetCreatedUtc()
    {
        return _createdUtc;
    }

    public DateTime GetLastUpdated()
    {
        return _lastUpdated;
    }

    public void SetLastUpdated(DateTime lastUpdated)
    {
        _lastUpdated = lastUpdated;
    }

    public bool IsCompleted()
    {
        return _isCompleted;
    }

    public void SetCompleted(bool completed)
    {
        _isCompleted = completed;
    }

    public ICollection<CatalogEntry> GetBoxes()
    {
        return _boxes;
    }

    public bool IsFlagged()
    {
        return _isFlagged;
    }

    public void SetFlagged(bool flagged)
    {
        _isFlagged = flagged;
    }

    public bool IsLocked()
    {
        return _isLocked;
    }

    public void SetLocked(bool locked)
    {
        _isLocked = locked;
    }
}
