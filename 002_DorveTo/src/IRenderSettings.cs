/*
 * Sets up rendering. It copies from an IRenderSettings2 and builds segment vertices into a list
 * the caller supplies. It applies a full terrain style in one call, and sets gradient stops or
 * color bands as pairs of color and float position.
 */
using System;
using System.Collections.Generic;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;

internal interface IRenderSettings
{
    void Apply(IRenderSettings2 settings);
    /// <summary>
    /// Takes the vertex list from the caller instead of returning a new one.
    /// </summary>
    void DrawSegment(List<RenderSegment> vertices, Point22 start, Point22 end, float width, int steps);
    /// <summary>
    /// Display toggles, lighting, contour interval and colors are passed together, so changing one
    /// value still means passing all of them.
    /// </summary>
    void ApplyRenderStyle(float minimum, float maximum, float ambient, float diffuse, Vector34 lightDirection, float opacity, bool showShading, bool showContours, bool showGrid, bool showSlope, bool showWater, bool showBoundary, bool smoothShading, float contourInterval, Color lowColor, Color midColor, Color highColor, Color noDataColor);
    void SetGradient(IReadOnlyList<Tuple<Color, float>> stops);
    void SetColorBands(IReadOnlyList<Tuple<Color, float>> bands);
}
