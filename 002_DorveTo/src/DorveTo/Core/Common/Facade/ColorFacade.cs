/*
 * Converts colours between hex strings, ABGR-packed integers and Color values. It also blends two
 * colours, replaces a colour's opacity, and searches a coarse RGB grid for the colour farthest
 * from a given set. All members are static and stateless. Hex parsing goes through ToColorFromHex,
 * which calls ParseHexColor, which reads each digit through ParseHexChar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorveTo.Core.Common.Toolkit.Color;

namespace DorveTo.Core.Common.Facade
{
    /// <summary>
    /// A translation wrapper for converting different representations of a <see cref="Color"/>.
    /// </summary>
    internal static class ColorFacade
    {
        /// <summary>
        /// Both ends of the range count as valid, so a weight of 0 returns color2 and 1 returns
        /// color1. Each channel is truncated by the byte cast rather than rounded: red 255 and 0 at
        /// weight 0.5 give 127.
        /// </summary>
        public static Color Lerp(Color color1, Color color2, float weightOfColor1)
        {
            if (weightOfColor1 > 1 || weightOfColor1 < 0)
            {
                throw new ArgumentException("Linear interpolation expects a weight of color1 between [0,1]");
            }

            double weightOfColor2 = 1 - weightOfColor1;

            var r = (byte)(color1.Red * weightOfColor1 + color2.Red * weightOfColor2);
            var g = (byte)(color1.Green * weightOfColor1 + color2.Green * weightOfColor2);
            var b = (byte)(color1.Blue * weightOfColor1 + color2.Blue * weightOfColor2);
            var a = (byte)(color1.Alpha * weightOfColor1 + color2.Alpha * weightOfColor2);

            return Color.FromArgb(a, r, g, b);
        }

        /// <summary>
        /// Writes eight uppercase digits with alpha first, so opaque red becomes "#FFFF0000".
        /// </summary>
        public static string ToHex(this Color color) => string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", color.Alpha, color.Red, color.Green, color.Blue);

        public static Color ToColorFromHex(string hex) => ParseHexColor(hex);

        /// <summary>
        /// Alpha goes in the top byte, then blue and green, with red in the lowest byte. Opaque red
        /// therefore becomes 0xFF0000FF. ToColorFromAbgrNumeric reverses this layout.
        /// </summary>
        public static uint ToAbgrNumeric(this Color color) => color.Alpha * 256u * 256u * 256u + color.Blue * 256u * 256u + color.Green * 256u + color.Red;

        public static Color ToColorFromAbgrNumeric(uint color)
        {
            var a = (byte)(color >> 24);
            var b = (byte)(color >> 16);
            var g = (byte)(color >> 8);
            var r = (byte)color;
            return Color.FromArgb(a, r, g, b);
        }

        /// <summary>
        /// Only alpha is replaced. Convert.ToByte rounds to the nearest byte, with halves going to
        /// the even value, so 0.5 gives 128; a level outside 0 to 1 overflows and throws.
        /// </summary>
        public static Color GetCopyWithOpacity(this Color color, double opacityLevel) => Color.FromArgb(Convert.ToByte(opacityLevel * 255), color.Red, color.Green, color.Blue);

        /// <summary>
        /// Naive attempt to find a color that is dissimilar to all of these input colors.
        /// </summary>
        /// <param name="colors">Which colors to be distinctive from?</param>
        /// <param name="avoidShadesOfGray">
        /// If this is true, we'll add a few extra items to <see cref="colors"/> including black,
        /// white, and a mid-tone gray.
        /// </param>
        /// <returns>a color that is distinctive from each of the input colors.</returns>
        public static Color GetDistinctiveColor(IEnumerable<Color> colors, bool avoidShadesOfGray)
        {
            // Duplicate input colours collapse in the set, and the gray presets are added only
            // once even if they are already present.
            var colorSet = colors.ToHashSet();
            if (avoidShadesOfGray)
            {
                colorSet.Add(Colors.White);
                colorSet.Add(Colors.Gray);
                colorSet.Add(Colors.Black);
            }

            var colorSetVectors = colorSet.Select(c => new Vector32(c.Red, c.Green, c.Blue)).ToList();

            const double resolutionPerRgbChannel = 8.0;

            // Each channel is sampled in steps of 8, giving 32 values from 0 to 248 and 32,768
            // candidates in all. The Math.Min clamps below therefore leave the samples unchanged.
            var numIterations = (int)Math.Ceiling(255.0 / resolutionPerRgbChannel);
            // The search keeps the candidate whose nearest set colour is farthest away. With an
            // empty set, the first candidate, black, wins with a distance of double.MaxValue, and
            // no later candidate can exceed it.
            var bestMaxMinDistanceSquared = double.MinValue;
            var bestDistinctColorVector = Vector32.GetNaN();
            for (var r = 0; r < numIterations; r++)
            {
                var red = Math.Min(255, r * resolutionPerRgbChannel);

                for (var g = 0; g < numIterations; g++)
                {
                    var green = Math.Min(255, g * resolutionPerRgbChannel);
                    for (var b = 0; b < numIterations; b++)
                    {
                        var blue = Math.Min(255, b * resolutionPerRgbChannel);

                        var distinctColorVector = new Vector32(red, green, blue);

                        var minDistanceSquared = double.MaxValue;

                        foreach (var colorSetVector in colorSetVectors)
                        {
                            var distanceSquared = GeometryHelper.DistanceSquared(distinctColorVector, colorSetVector);
                            if (distanceSquared < minDistanceSquared)
                            {
                                minDistanceSquared = distanceSquared;

                                // Once a candidate is already closer to some colour than the best
                                // maximin found so far, it cannot win. The remaining comparisons
                                // are skipped.
                                if (minDistanceSquared < bestMaxMinDistanceSquared)
                                {
                                    // stop searching
                                    break;
                                }
                            }
                        }

                        // The strict comparison keeps the earliest candidate on ties, so lower
                        // red, then green, then blue values win.
                        if (minDistanceSquared > bestMaxMinDistanceSquared)
                        {
                            bestMaxMinDistanceSquared = minDistanceSquared;
                            bestDistinctColorVector = distinctColorVector;
                        }
                    }
                }
            }

            var redByte = (byte)Math.Min(255, bestDistinctColorVector.X);
            var greenByte = (byte)Math.Min(255, bestDistinctColorVector.Y);
            var blueByte = (byte)Math.Min(255, bestDistinctColorVector.Z);

            var distinctColor = Color.FromRgb(redByte, greenByte, blueByte);
            return distinctColor;
        }

        private static int ParseHexChar(char c)
        {
            if (c >= '0' && c <= '9') return c - '0';
            if (c >= 'a' && c <= 'f') return c - 'a' + 10;
            if (c >= 'A' && c <= 'F') return c - 'A' + 10;
            throw new FormatException("Bad hex token");
        }

        private static Color ParseHexColor(string hexColor)
        {
            // Logic to parse different representations of hex color
            // 4 - #RGB
            // 5 - #ARGB
            // 7 - #RRGGBB
            // 9 - #AARRGGBB
            var a = 255;
            int r, g, b;
            // Only the length picks the format, and index 0, expected to be '#', is never read.
            // Lengths of 8 or more read AARRGGBB, 6 or 7 read RRGGBB, 5 reads ARGB, and anything
            // shorter reads RGB; an invalid digit throws FormatException.
            if (hexColor.Length > 7)
            {
                // #AARRGGBB
                a = ParseHexChar(hexColor[1]) * 16 + ParseHexChar(hexColor[2]);
                r = ParseHexChar(hexColor[3]) * 16 + ParseHexChar(hexColor[4]);
                g = ParseHexChar(hexColor[5]) * 16 + ParseHexChar(hexColor[6]);
                b = ParseHexChar(hexColor[7]) * 16 + ParseHexChar(hexColor[8]);
            }
            else if (hexColor.Length > 5)
            {
                // #RRGGBB
                r = ParseHexChar(hexColor[1]) * 16 + ParseHexChar(hexColor[2]);
                g = ParseHexChar(hexColor[3]) * 16 + ParseHexChar(hexColor[4]);
                b = ParseHexChar(hexColor[5]) * 16 + ParseHexChar(hexColor[6]);
            }
            else if (hexColor.Length > 4)
            {
                // #ARGB
                var aRaw = ParseHexChar(hexColor[1]);
                // A single digit d expands to d*17, so "A" becomes 0xAA, which is 170.
                a = aRaw + aRaw * 16;
                var rRaw = ParseHexChar(hexColor[2]);
                r = rRaw + rRaw * 16;
                var gRaw = ParseHexChar(hexColor[3]);
                g = gRaw + gRaw * 16;
                var bRaw = ParseHexChar(hexColor[4]);
                b = bRaw + bRaw * 16;
            }
            else
            {
                // #RGB
                var rRaw = ParseHexChar(hexColor[1]);
                r = rRaw + rRaw * 16;
                var gRaw = ParseHexChar(hexColor[2]);
                g = gRaw + gRaw * 16;
                var bRaw = ParseHexChar(hexColor[3]);
                b = bRaw + bRaw * 16;
            }

            return Color.FromArgb((byte)a, (byte)r, (byte)g, (byte)b);
        }
    }
}
