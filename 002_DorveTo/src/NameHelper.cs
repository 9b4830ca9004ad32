using System;

/// <summary>
/// The small pieces of text that names are built from and compared with.
/// </summary>
internal static class NameHelper
{
    /// <summary>Sets two parts of a caption apart, as in "12 items · 3 selected".</summary>
    public const string DotSeparator = " \u00B7 ";

    /// <summary>The name of something that has none.</summary>
    public const string EmptyName = "";

    /// <summary>Names are the same when they match character for character.</summary>
    public static bool AreSame(string first, string second) => string.Equals(first, second, StringComparison.Ordinal);
}
