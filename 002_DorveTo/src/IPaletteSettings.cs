/*
 * Setter-only contract for rendering style: seven bool options, color stops and bands as
 * color-float pairs, a Vector33 range, opacity, gradient, color, scale, lighting as three floats
 * with a color, and thickness. Color is aliased to the toolkit type, not System.Drawing.
 */
using System;
using System.Collections.Generic;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;

internal interface IPaletteSettings
{
    void SetOptions(bool first, bool second, bool third, bool fourth, bool fifth, bool sixth, bool seventh);

    void SetColorStops(IReadOnlyList<Tuple<Color, float>> stops);

    void SetColorBands(IReadOnlyList<Tuple<Color, float>> bands);

    void SetRange(Vector33 minimum, Vector33 maximum);

    void SetOpacity(float opacity);

    void SetGradient(Color start, Color end);

    void SetColor(Color color);

    void SetScale(float scale);

    void SetLighting(float x, float y, float z, Color color);

    void SetThickness(float thickness);
}
