using System.Globalization;

/// <summary>
/// Ends a JSON error message with where it happened: the path, and the line and position when the
/// reader knows them.
/// </summary>
internal static class ErrorMessageBuilder
{
    public static string Build(IJobStatus status, string path, string message)
    {
        message = message.Trim();
        if (!message.EndsWith(".", System.StringComparison.Ordinal))
        {
            message += ".";
        }
        message += string.Format(CultureInfo.InvariantCulture, " Path '{0}'", path);
        if (status != null && status.IsComplete())
        {
            message += string.Format(CultureInfo.InvariantCulture, ", line {0}, position {1}", status.GetProgress(), status.GetTotal());
        }
        return message + ".";
    }
}
