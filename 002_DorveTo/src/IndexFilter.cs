using System.Collections.Generic;

/// <summary>
/// Represents an <see cref="ElementFilterBase"/> that selects elements by index.
/// </summary>
internal sealed class IndexFilter : ElementFilterBase
{
    /// <summary>
    /// The linked connection indices.
    /// </summary>
    private List<int> _connectionIdsVlt;

    /// <summary>
    /// Gets the linked connection indices.
    /// </summary>
    /// <returns>The linked connection indices.</returns>
    public List<int> GetIndices()
    {
        // The stored list itself is returned, so changes made by the caller affect later
        // enumerations. The value is null until SetIndices is called.
        return _connectionIdsVlt;
    }

    /// <summary>
    /// Sets the linked connection indices.
    /// </summary>
    /// <param name="value">The linked connection indices.</param>
    public void SetIndices(List<int> value)
    {
        _connectionIdsVlt = value;
    }

    /// <summary>
    /// Enumerates the elements at the connection indices of each real sample.
    /// </summary>
    /// <param name="virtualPoint">The virtual sample.</param>
    /// <param name="realSamples">The real samples.</param>
    /// <param name="invert">The cross-track state.</param>
    /// <returns>The elements that were found.</returns>
    public override IEnumerable<Item> EnumerateFiltered(
        Item virtualPoint,
        IEnumerable<Item> realSamples,
        bool invert)
    {
        foreach (Item sample in realSamples)
        {
            // The order is sample-major, so two samples with indices [3, 5] give s1[3], s1[5],
            // s2[3], s2[5]. A null index list throws here on the first sample, and an empty list
            // yields nothing.
            foreach (int id in GetIndices())
            {
                var connection = ElementFilterBase.ResolveElement(
                    sample,
                    invert,
                    id);

                // Indices that do not resolve are skipped, not passed on as null, so the output
                // can be shorter than the samples times the indices.
                if (connection is null)
                {
                    continue;
                }

                yield return connection;
            }
        }
    }
}
