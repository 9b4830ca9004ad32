/*
 * Immutable RGBA colour with byte channels, field-by-field equality and factory methods; alpha is
 * 255 unless it is given.
 */
namespace DorveTo.Core.Common.Toolkit.Color
{
    using System.Diagnostics;
    using Newtonsoft.Json;

    [DebuggerDisplay("RGBA: ({Red},{Green},{Blue},{Alpha})")]
    public struct Color
    {
        /// <summary>
        /// Private, so code creates colours through the factories; the attribute lets
        /// Newtonsoft.Json use it when deserializing.
        /// </summary>
        [JsonConstructor]
        private Color(byte red, byte green, byte blue, byte alpha = 255)
        {
            this.Red = red;
            this.Green = green;
            this.Blue = blue;
            this.Alpha = alpha;
        }

        public readonly byte Red { get; }

        public readonly byte Green { get; }

        public readonly byte Blue { get; }

        public readonly byte Alpha { get; }

        /// <summary>
        /// The sum is computed as int, so it cannot overflow a byte: (255, 0, 0) gives 255 / 3 =
        /// 85, and the maximum 765 / 3 = 255 still fits.
        /// </summary>
        public byte GrayScale => (byte)((Red + Green + Blue) / 3);

        /// <summary>
        /// The parameters come in ARGB order but are passed to the constructor in RGBA order.
        /// </summary>
        public static Color FromArgb(byte a, byte r, byte g, byte b) => new Color(r, g, b, a);

        public static Color FromRgb(byte r, byte g, byte b) => new Color(r, g, b);

        /// <summary>
        /// Copies the RGB channels and replaces only alpha.
        /// </summary>
        public Color ToTransparent(byte a) => new Color(Red, Green, Blue, a);

        public override string ToString() => $"R:{Red}; G:{Green}; B:{Blue}; A:{Alpha}";

        public bool Equals(Color other)
        {
            if (Red != other.Red)
            {
                return false;
            }

            if (Green != other.Green)
            {
                return false;
            }

            if (Blue != other.Blue)
            {
                return false;
            }

            return Alpha == other.Alpha;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // A boxed Color of any other type, or null, compares unequal.
            if (obj is Color)
            {
                return Equals((Color)obj);
            }

            return false;
        }

        public override int GetHashCode()
        {
            var hashCode = Red.GetHashCode();
            // Multiply-and-xor combines all four channels, so colours that differ only in alpha
            // hash differently.
            hashCode = (hashCode * 397) ^ Green.GetHashCode();
            hashCode = (hashCode * 397) ^ Blue.GetHashCode();
            hashCode = (hashCode * 397) ^ Alpha.GetHashCode();
            return hashCode;
        }

        public static bool operator ==(Color left, Color right) => left.Equals(right);

        public static bool operator !=(Color left, Color right) => !left.Equals(right);
    }
}
