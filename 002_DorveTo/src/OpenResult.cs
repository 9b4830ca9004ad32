using System.Collections.Generic;

/// <summary>
/// One entry of the sign-in authority metadata: the host names that stand for one authority, the
/// one to send requests to and the one that tokens are cached under.
/// </summary>
internal sealed class OpenResult
{
    public IEnumerable<string> Aliases { get; set; }

    public string PreferredNetwork { get; set; }

    public string PreferredCache { get; set; }
}
