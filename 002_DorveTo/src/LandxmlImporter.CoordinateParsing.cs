using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Reading of LandXML coordinate text. LandXML writes a point as "northing easting [elevation]",
/// so the first value is Y and the second X; a missing elevation is 0.
/// </summary>
internal sealed partial class LandXmlImporter
{
    private static readonly char[] Separators = { ' ', '\t', '\r', '\n', ',' };

    /// <summary>
    /// Null when the text is empty, holds fewer than two values or a value that is not a number.
    /// </summary>
    private static Vector32? PointTextToPoint(string text)
    {
        double[] values = ParseValues(text);
        if (values == null || values.Length < 2)
        {
            return null;
        }

        return new Vector32(values[1], values[0], values.Length > 2 ? values[2] : 0d);
    }

    /// <summary>
    /// Null when no list is given; an empty or unreadable list gives no points.
    /// </summary>
    private static List<Vector32> PointPairListToPoints3d(string text)
    {
        if (text == null)
        {
            return null;
        }

        var points = new List<Vector32>();
        double[] values = ParseValues(text);
        if (values == null)
        {
            return points;
        }

        for (int i = 0; i + 2 < values.Length; i += 3)
        {
            points.Add(new Vector32(values[i + 1], values[i], values[i + 2]));
        }

        return points;
    }

    private static List<Point2D> PointPairListToPoints(string text)
    {
        if (text == null)
        {
            return null;
        }

        var points = new List<Point2D>();
        double[] values = ParseValues(text);
        if (values == null)
        {
            return points;
        }

        for (int i = 0; i + 1 < values.Length; i += 2)
        {
            points.Add(new Point2D(values[i + 1], values[i]));
        }

        return points;
    }

    private static double[] ParseValues(string text)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            return null;
        }

        string[] parts = text.Split(Separators, System.StringSplitOptions.RemoveEmptyEntries);
        var values = new double[parts.Length];
        for (int i = 0; i < parts.Length; i++)
        {
            if (!double.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out values[i]))
            {
                return null;
            }
        }

        return values;
    }
}
