/*
 * Extension helpers that map each LineThickness value to a pixel width. The width is read once
 * from the ThicknessInPixels attribute on the enum member and cached in a dictionary. The static
 * constructor fills the cache before any lookup can run, so later calls are plain dictionary reads
 * with no reflection.
 */
namespace DorveTo.Core.Common.Domain.Drawing {
    using System;
    using System.Collections.Generic;
    using Toolkit.Enum;

internal static class LineThicknessHelper {
        /// <summary>
        /// Runs once, before the first access. The dictionary must exist before the build step,
        /// which adds to it.
        /// </summary>
        static LineThicknessHelper() {
            ThicknessInPixelsLookup = new Dictionary<LineThickness, double>();
            BuildupThicknessInPixelsLookup();
        }

        private static readonly Dictionary<LineThickness, double> ThicknessInPixelsLookup;

        public static double GetTicknessInPixels(this LineThickness lineThickness) {
            // Throws KeyNotFoundException for any value that is not a declared enum member, such
            // as an arbitrary integer cast to LineThickness.
            return ThicknessInPixelsLookup[lineThickness];
        }

        private static void BuildupThicknessInPixelsLookup() {
            // Walks every declared member, so a thickness added to the enum gets its pixel width
            // with no change here.
            foreach (var thickness in (LineThickness[])Enum.GetValues(typeof(LineThickness))) {
                ThicknessInPixelsLookup.Add(thickness, thickness.GetThicknessInPixelsFromAttribute());
            }
        }

        private static double GetThicknessInPixelsFromAttribute(this LineThickness lineThickness) {
            return lineThickness.GetAttributeOfType<ThicknessInPixelsAttribute>().Pixels;
        }
    }
}
