/*
 * Builds the colour stops for an elevation lens: one of two fixed six-colour palettes is picked
 * and each colour is given a minimum elevation, evenly spaced from the minimum to the maximum
 * elevation. When clipEnds is set, a fully transparent stop is added at each end. The result is an
 * ordered list of (colour, minimum) pairs in ascending elevation.
 */
using System;
using System.Collections.Generic;
using DorveTo.Core.Common.Toolkit.Color;

namespace DorveTo.Core.Common.Domain.TerrainLens
{
    internal static class ColorPaletteHelper
    {
        public static IReadOnlyList<Tuple<Color, double>> GetHeightMapColorsAndMinimums(
            ElevationLensColorPalette colorPalette,
            double minimumElevation,
            double maximumElevation,
            bool clipEnds)
        {
            Color[] heightMapColors;

            // Any enum value other than the two palettes throws ArgumentOutOfRangeException before
            // the list is built.
            switch (colorPalette)
            {
                case ElevationLensColorPalette.Palette1:
                    heightMapColors = new[]
                    {
                        Color.FromRgb(0x00, 0x80, 0x40),
                        Color.FromRgb(0xfc, 0xba, 0x03),
                        Color.FromRgb(0x80, 0x00, 0x00),
                        Color.FromRgb(0x69, 0x30, 0x0d),
                        Color.FromRgb(0xab, 0xab, 0xab),
                        Color.FromRgb(0xff, 0xfc, 0xff)
                    };
                    break;

                case ElevationLensColorPalette.Palette2:
                    heightMapColors = new[]
                    {
                        Color.FromRgb(17, 69, 17),
                        Color.FromRgb(81, 117, 45),
                        Color.FromRgb(160, 173, 81),
                        Color.FromRgb(184, 161, 79),
                        Color.FromRgb(140, 85, 39),
                        Color.FromRgb(97, 21, 13)
                    };
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(colorPalette), colorPalette, null);
            }

            var heightMapColorsAndMinimums = new List<Tuple<Color, double>>();

            // The transparent stop shares its elevation with the first palette colour, and the
            // closing one shares the maximum with the last colour.
            if (clipEnds)
            {
                heightMapColorsAndMinimums.Add(
                    new Tuple<Color, double>(Color.FromArgb(0, 0, 0, 0), minimumElevation));
            }

            // Six colours give five bands. For example, min 0 and max 500 give a band of 100 and
            // minimums 0, 100, 200, 300, 400 and 500; with clipEnds the list has 8 entries.
            var colorBandElevationRange = (maximumElevation - minimumElevation) / (heightMapColors.Length - 1);
            for (var i = 0; i < heightMapColors.Length; i++)
            {
                var minimum = minimumElevation + i * colorBandElevationRange;

                heightMapColorsAndMinimums.Add(new Tuple<Color, double>(heightMapColors[i], minimum));
            }

            if (clipEnds)
            {
                heightMapColorsAndMinimums.Add(
                    new Tuple<Color, double>(Color.FromArgb(0, 0, 0, 0), maximumElevation));
            }

            return heightMapColorsAndMinimums;
        }
    }
}
