using System.Globalization;

/// <summary>
/// The labels under which the connection settings record the request options.
/// </summary>
internal static class PlatformLabels
{
    /// <summary>
    /// One label for each kind: its number, so no two kinds share an entry.
    /// </summary>
    public static string GetDsmLabel(ErrorKind kind)
    {
        return ((int)kind).ToString(CultureInfo.InvariantCulture);
    }
}
