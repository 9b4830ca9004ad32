/*
 * Parses one comma-separated record into a LabelSet. Null or empty input returns null without
 * logging. If the first field differs from the expected title, or the regex finds no match, the
 * problem is logged and a LabelSet with only the title set is returned. Otherwise fields 1 to 4
 * fill the other labels.
 */
using System.Globalization;
using System.Text.RegularExpressions;

internal sealed class RecordParser
{
    internal LabelSet ParseRecord(string record, ILogger2 logger)
    {
        if (string.IsNullOrEmpty(record))
        {
            return null;
        }

        var fields = record.Split(',');
        if (fields.Length == 0)
        {
            logger.Write(FormatMessage(StringResolver.ResolveString(-1973418611), record));
            return null;
        }

        var title = fields[0];
        var labels = new LabelSet();
        labels.SetTitle(title);

        if (!string.Equals(title, StringResolver.ResolveString(-1973312625)))
        {
            logger.Write(FormatMessage(StringResolver.ResolveString(-1973418575), title));
            return labels;
        }

        if (MatchRecord(record).Count < 1)
        {
            logger.Write(FormatMessage(StringResolver.ResolveString(-1973418611), record));
            return labels;
        }

        // Reading indexes 1 to 4 needs at least five comma-separated fields, so this relies on the
        // regex check above.
        labels.SetSubtitle(fields[1]);
        labels.SetFooter(fields[2]);
        labels.SetCaption(fields[3]);
        labels.SetNotes(fields[4]);
        return labels;
    }

    private MatchCollection MatchRecord(string record)
    {
        var regex = new Regex(StringResolver.ResolveString(-1973418663));
        return regex.Matches(record);
    }

    private string FormatMessage(string format, string value)
    {
        if (value == null)
        {
            // A null value is replaced with a resolved placeholder, so the log message still
            // formats. Invariant culture keeps the output the same in every locale.
            return string.Format(CultureInfo.InvariantCulture, format, StringResolver.ResolveString(-1973418720));
        }
        return string.Format(CultureInfo.InvariantCulture, format, value);
    }
}
