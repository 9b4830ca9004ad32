/*
 * Serializable settings holding a name, a color, and density and price values, each paired with a
 * boolean flag.
 */
using DorveTo.Core.Common.Toolkit.Color;

[System.Serializable]
sealed class SurveyZoneStyle
{
    public string Name { get; set; }
    public Color Color { get; set; }

    /// <summary>
    /// Nothing in this class links either flag to its value; both are set independently.
    /// </summary>
    public bool EnableDensity { get; set; }
    public double Density { get; set; }

    public bool EnablePrice { get; set; }
    public double Price { get; set; }
}
