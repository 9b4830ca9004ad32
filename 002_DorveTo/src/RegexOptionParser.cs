using System.Text.RegularExpressions;

/// <summary>
/// Reads the option letters that follow a regular expression written as /pattern/options, and the
/// local part of a qualified XML name.
/// </summary>
internal static class RegexOptionParser
{
    /// <summary>
    /// i, m, s and x give IgnoreCase, Multiline, Singleline and ExplicitCapture; other letters are
    /// ignored.
    /// </summary>
    public static RegexOptions GetRegexOptions(string optionsText)
    {
        RegexOptions options = RegexOptions.None;
        foreach (char c in optionsText)
        {
            switch (c)
            {
                case 'i':
                    options |= RegexOptions.IgnoreCase;
                    break;
                case 'm':
                    options |= RegexOptions.Multiline;
                    break;
                case 's':
                    options |= RegexOptions.Singleline;
                    break;
                case 'x':
                    options |= RegexOptions.ExplicitCapture;
                    break;
            }
        }
        return options;
    }

    /// <summary>
    /// The part of a qualified XML name after its prefix: "a:b" gives "b".
    /// </summary>
    public static string GetLocalName(string qualifiedName)
    {
        int colon = qualifiedName.IndexOf(':');
        return colon == -1 ? qualifiedName : qualifiedName.Substring(colon + 1);
    }
}
