using System.Text.RegularExpressions;

/// <summary>
/// Text as a user types it into a name field, made tidy before it is stored.
/// </summary>
internal static class StringTrimExtensions
{
    private static readonly Regex WhitespaceRun = new Regex(@"\s{2,}");

    /// <summary>
    /// Trims both ends and turns each run of several whitespace characters inside into one space;
    /// null stays null.
    /// </summary>
    public static string TrimMultiple(this string value)
    {
        return value == null ? null : WhitespaceRun.Replace(value.Trim(), " ");
    }
}
