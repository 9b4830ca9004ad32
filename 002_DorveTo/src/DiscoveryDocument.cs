using System.Collections.Generic;

/// <summary>
/// An authority discovery answer: its metadata entries, each listing the aliases it stands for.
/// </summary>
internal sealed class DiscoveryDocument
{
    public IEnumerable<OpenResult> Metadata { get; set; }
}
