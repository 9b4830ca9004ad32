/// <summary>
/// A water-level area: a clip polygon flooded to one level.
/// </summary>
internal interface AreaResult : IVisibleItem, IPropertyProvider, AnchorSource
{
    ReadOnlyPointList GetClipPolygon();

    /// <summary>
    /// The level of the water surface, which is also the area's elevation.
    /// </summary>
    double GetWaterLevel();
}
