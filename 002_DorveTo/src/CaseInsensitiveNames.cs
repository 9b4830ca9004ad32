/// <summary>
/// Holds three fixed names that match ignoring case, so "pro" and "PRO" both match.
/// </summary>
internal static class CaseInsensitiveNames
{
  public static readonly System.Collections.Generic.HashSet<string> Names = new System.Collections.Generic.HashSet<string>(System.StringComparer.OrdinalIgnoreCase) { "Free", "Basic", "Pro" };
}
