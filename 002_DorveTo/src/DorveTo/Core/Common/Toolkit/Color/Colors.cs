/*
 * Named colours, all opaque through FromRgb, plus a pseudo-random colour generator.
 */
namespace DorveTo.Core.Common.Toolkit.Color
{
    using System;

    internal static class Colors
    {
        /// <summary>
        /// The fixed seed makes Random produce the same sequence of colours on each run.
        /// </summary>
        private static Random random = new Random(954);

        public static Color Black => Color.FromRgb(0, 0, 0);

        public static Color White => Color.FromRgb(255, 255, 255);

        public static Color Gray => Color.FromRgb(128, 128, 128);

        public static Color Red => Color.FromRgb(255, 0, 0);

        public static Color Green => Color.FromRgb(0, 255, 0);

        public static Color Blue => Color.FromRgb(0, 0, 255);

        public static Color Yellow => Color.FromRgb(255, 255, 0);

        public static Color Cyan => Color.FromRgb(0, 255, 255);

        public static Color Magenta => Color.FromRgb(255, 0, 255);

        /// <summary>
        /// Each read returns the next colour in the sequence, so two reads usually differ.
        /// </summary>
        public static Color Random => GetRandomColor();

        private static Color GetRandomColor()
        {
            // Three random bytes fill R, G and B; alpha stays 255.
            var b = new byte[3];
            var rnd = random;
            rnd.NextBytes(b);
            var color = Color.FromRgb(b[0], b[1], b[2]);
            return color;
        }
    }
}
