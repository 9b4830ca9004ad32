using DorveTo.Core.Common.Toolkit.Color;
using SharpKml.Base;

/// <summary>
/// Converts between the program's colours and KML colours; every channel, alpha included, is
/// carried over unchanged.
/// </summary>
internal static class KmlColorConverter
{
    public static Color32 ToColor32(Color color)
    {
        return new Color32(color.Alpha, color.Blue, color.Green, color.Red);
    }

    /// <summary>
    /// A style that sets no colour gives no colour.
    /// </summary>
    public static Color? FromColor32(Color32? color)
    {
        if (!color.HasValue)
        {
            return null;
        }

        return Color.FromArgb(color.Value.Alpha, color.Value.Red, color.Value.Green, color.Value.Blue);
    }
}
