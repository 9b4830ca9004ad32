using System;
using System.Collections.Generic;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;

/// <summary>
/// Plain stand-in for the terrain renderer's palette settings (the shader inputs of an OpenGL
/// renderer this repository lacks): it keeps the last value of each setting and draws nothing.
/// </summary>
internal sealed class PaletteRenderSettings : IPaletteSettings
{
    private bool[] options = new bool[7];
    private IReadOnlyList<Tuple<Color, float>> colorStops;
    private IReadOnlyList<Tuple<Color, float>> colorBands;
    private Vector33 minimum;
    private Vector33 maximum;
    private float opacity = 1f;
    private Color gradientStart;
    private Color gradientEnd;
    private Color color;
    private float scale = 1f;
    private float lightX;
    private float lightY;
    private float lightZ;
    private Color lightColor;
    private float thickness;

    public void SetOptions(bool first, bool second, bool third, bool fourth, bool fifth, bool sixth, bool seventh) =>
        options = new[] { first, second, third, fourth, fifth, sixth, seventh };

    public void SetColorStops(IReadOnlyList<Tuple<Color, float>> stops) => colorStops = stops;

    public void SetColorBands(IReadOnlyList<Tuple<Color, float>> bands) => colorBands = bands;

    public void SetRange(Vector33 minimum, Vector33 maximum)
    {
        this.minimum = minimum;
        this.maximum = maximum;
    }

    public void SetOpacity(float opacity) => this.opacity = opacity;

    public void SetGradient(Color start, Color end)
    {
        gradientStart = start;
        gradientEnd = end;
    }

    public void SetColor(Color color) => this.color = color;

    public void SetScale(float scale) => this.scale = scale;

    public void SetLighting(float x, float y, float z, Color color)
    {
        lightX = x;
        lightY = y;
        lightZ = z;
        lightColor = color;
    }

    public void SetThickness(float thickness) => this.thickness = thickness;
}
