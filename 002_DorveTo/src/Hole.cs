using System.Collections.Generic;

/// <summary>
/// Holds up to two index values in insertion order.
/// </summary>
internal sealed class Hole
{
    /// <summary>
    /// Contains the first value.
    /// </summary>
    private int first = -1;
    /// <summary>
    /// Contains the second value.
    /// </summary>
    private int second = -1;

    /// <summary>
    /// Inserts an index value into one of the two slots.
    /// </summary>
    /// <param name="value">The index value to insert.</param>
    public void Add(int value)
    {
        // -1 marks an empty slot. Adding -1 leaves the slot empty, so a later Add fills it
        // instead.
        if (this.first == -1)
        {
            this.first = value;
        }
        else if (this.second == -1)
        {
            this.second = value;
        }
        else
        {
            // A third distinct value is rejected rather than overwriting either slot.
            throw new System.InvalidOperationException(StringResolver.ResolveString(-1973029322));
        }
    }

    /// <summary>
    /// Gets the stored index values.
    /// </summary>
    /// <returns>Yields the stored index values in insertion order.</returns>
    public IEnumerable<int> Values()
    {
        // Empty slots are skipped, so this yields zero, one or two values.
        if (this.first != -1)
        {
            yield return this.first;
        }
        if (this.second != -1)
        {
            yield return this.second;
        }
    }
}
