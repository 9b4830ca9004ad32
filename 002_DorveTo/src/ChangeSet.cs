/*
 * Holds a fixed collection of query options, given at construction and returned by GetItems as the
 * same reference.
 */
using System.Collections.Generic;

internal sealed class ChangeSet
{
    private readonly IReadOnlyCollection<QueryOptions> items;

    public ChangeSet(IReadOnlyCollection<QueryOptions> jobsToGet)
    {
        items = jobsToGet;
    }

    public IReadOnlyCollection<QueryOptions> GetItems() => items;
}
