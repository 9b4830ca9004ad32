using System;

/// <summary>
/// An entry of a least-recently-used cache, linked to the entries used just after (Next) and just
/// before (Previous) it.
/// </summary>
internal abstract class CacheEntryBase
{
    protected CacheEntryBase(Nullable<CacheKey> next, Nullable<CacheKey> previous)
    {
        Next = next;
        Previous = previous;
    }

    public Nullable<CacheKey> Next { get; set; }

    public Nullable<CacheKey> Previous { get; set; }
}
