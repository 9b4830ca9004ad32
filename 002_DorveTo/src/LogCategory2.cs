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
    Crss,
    // The licence session's states (ActionKindVisitor) and editions (AppStateViewModel) are read
    // under this name too.
    ChoiceOne,
    ChoiceTwo,
    ChoiceThree,
    ChoiceFour,
    ChoiceFive,
    Valley,
    Ridge,
    Mountain,
    Peak,
    // The project's load states that ProjectContentPresenter reads from the current value.
    Loaded,
    Saved,
    // The state in which SurveyPointEditor skips the input-mode guard.
    Disabled,
    // What the current position source requires for a volume calculation (ModeOptionsViewModel):
    // the current position, the current position or a centre line, or a centre line.
    CurrentPositionMandatory,
    CurrentPositionOrCenterline,
    CenterlineMandatory,
    // The states in which DrawingToolsViewModel accepts only some line drawing modes.
    Exact,
    Mitered,
    // With Surface, the state in which LineDrawingTool extends a guided breakline.
    Mesh,
    // The active categories in which ItemInfoVisitor shows a volume's dirty warning.
    Volume,
    Stockpile,
    Inventory
}
