/*
 * Collects int values in the order they are added and exposes the same list read-only, so later
 * additions show up.
 */
using System.Collections.Generic;

internal sealed class ContourRecord
{
    private readonly List<int> values = new List<int>();

    public ContourRecord()
    { }

    public void AddValue(int value)
    {
        this.values.Add(value);
    }

    public IReadOnlyCollection<int> GetValues()
    {
        return this.values;
    }
}
