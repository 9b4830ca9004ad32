using System.Globalization;
using MediaColor = System.Windows.Media.Color;
using DomainColor = DorveTo.Core.Common.Toolkit.Color.Color;

namespace DorveTo.Core.WPF.Common.Color
{
    /// <summary>
    /// Converts between the program's own colour, the WPF colour and the GDI+ colour, and writes
    /// and reads a WPF colour as hex text (#AARRGGBB).
    /// </summary>
    internal static class WpfColorFacade
    {
        public static MediaColor ToMediaColor(this DomainColor color)
        {
            return MediaColor.FromArgb(color.Alpha, color.Red, color.Green, color.Blue);
        }

        public static DomainColor ToColor(this MediaColor color)
        {
            return DomainColor.FromArgb(color.A, color.R, color.G, color.B);
        }

        public static System.Drawing.Color ToDrawingColor(MediaColor color)
        {
            return System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        public static string ToHex(MediaColor color)
        {
            return string.Format(CultureInfo.InvariantCulture, "#{0:X2}{1:X2}{2:X2}{3:X2}", color.A, color.R, color.G, color.B);
        }

        /// <summary>Reads #RRGGBB or #AARRGGBB; other text throws FormatException.</summary>
        public static MediaColor ToMediaColorFromHex(string hex)
        {
            var digits = hex.TrimStart('#');
            if (digits.Length != 6 && digits.Length != 8)
            {
                throw new System.FormatException(hex);
            }

            var value = uint.Parse(digits, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            var alpha = digits.Length == 8 ? (byte)(value >> 24) : (byte)255;
            return MediaColor.FromArgb(alpha, (byte)(value >> 16), (byte)(value >> 8), (byte)value);
        }
    }
}
