/// <summary>
/// Gives read and write access to a graticule's display style. Visibility and enable flags,
/// opacity, and the primary, secondary and background colors each have a getter and a matching
/// setter. Color stops, color bands and a highlight color can only be set. GraticuleColor is a
/// get-only property that stands beside the getter methods.
/// </summary>
interface IGraticuleStyle {
    bool IsGridVisible();
    bool IsLabelVisible();
    bool IsAxisVisible();
    bool IsLegendVisible();
    bool IsTickVisible();
    bool IsSnapEnabled();
    bool IsOutlineVisible();
    bool IsShadowEnabled();
    double GetOpacity();
    double GetScale();
    DorveTo.Core.Common.Toolkit.Color.Color GetPrimaryColor();
    DorveTo.Core.Common.Toolkit.Color.Color GetSecondaryColor();
    DorveTo.Core.Common.Toolkit.Color.Color GetBackgroundColor();
    /// <summary>
    /// This color is a property, while the other colors are read through Get methods.
    /// </summary>
    DorveTo.Core.Common.Toolkit.Color.Color GraticuleColor {
        get;
    }
    void SetGridVisible(bool visible);
    void SetLabelVisible(bool visible);
    void SetAxisVisible(bool visible);
    void SetLegendVisible(bool visible);
    void SetTickVisible(bool visible);
    void SetSnapEnabled(bool enabled);
    void SetOutlineVisible(bool visible);
    void SetShadowEnabled(bool enabled);
    void SetOpacity(double opacity);
    void SetPrimaryColor(DorveTo.Core.Common.Toolkit.Color.Color color);
    void SetSecondaryColor(DorveTo.Core.Common.Toolkit.Color.Color color);
    void SetBackgroundColor(DorveTo.Core.Common.Toolkit.Color.Color color);
    /// <summary>
    /// Each stop pairs a color with a double, and the list is read-only to the implementer.
    /// </summary>
    void SetColorStops(System.Collections.Generic.IReadOnlyList<System.Tuple<DorveTo.Core.Common.Toolkit.Color.Color, double>> stops);
    /// <summary>
    /// Bands pair a color with an Angle instead of a double.
    /// </summary>
    void SetColorBands(System.Collections.Generic.IReadOnlyList<System.Tuple<DorveTo.Core.Common.Toolkit.Color.Color, Angle>> bands);
    void SetHighlightColor(DorveTo.Core.Common.Toolkit.Color.Color color);
    void SetScaleFactor(double scale);
}
