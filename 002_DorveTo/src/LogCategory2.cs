/// <summary>
/// The categories that log entries are filed under; an entry names the path of categories from the
/// area down to the task (for example Rendering, DrawTasks, TerrainModifiers).
/// </summary>
internal enum LogCategory2
{
    General,
    Advanced,
    Expert,
    Command,
    Tools,
    Level,
    Geometry,
    Tracing,
    Drawing,
    Editing,
    Shapes,
    Surface,
    Terrain,
    TerrainState,
    Modifiers,
    Elevation,
    Export,
    Rendering,
    DrawTasks,
    TerrainModifiers,
    Abm,
    Crss
}
