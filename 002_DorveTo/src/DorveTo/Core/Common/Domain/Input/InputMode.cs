namespace DorveTo.Core.Common.Domain.Input
{
    /// <summary>
    /// Exactly one mode is active; Default covers general interaction when no tool is active.
    /// </summary>
    enum InputMode
    {
        /// <summary>
        /// All actions and random related stuff like mouse moving
        /// </summary>
        Default,

        PointDrawing,
        PolylineDrawing,
        BoundaryDrawing,
        SurfaceDrawing,
        ArcDrawing,
        SlopeMeasuring,
        DistanceMeasuring,
        HeightMeasuring,
        ItemErase,                  // removes user-created objects (like anything drawn on screen excpt surfaces)
        AreaSelect,
        ReplaceTerrain,

        /// <summary>
        /// Surface creation on terrain differs from SurfaceDrawing, which draws a surface freely.
        /// </summary>
        OnTerrainEditing,           // this is for creating a surface on terrain
        XYEditing,                  // re-position terrain horizontally
        ZEditing,                   // re-position terrain vertically
        LineSplitting,
        WaterDrawing,
        TinEditing,
        ExtractCutFillArea,
        ExtractLevel,               // select an area to remove bumps and dips to form a flat pad
        RemoveObject,
        InterpolateZ,               // select an area to interpolate in the vertical sense
        CircleDrawing,
        RectangleDrawing,
        OffsetLine,

        /// <summary>
        /// Profile line drawing and editing are separate modes so creating and adjusting a line
        /// stay distinct.
        /// </summary>
        ProfileLineDrawing,
        ProfileLineEditing,
    }
}
