/// <summary>
/// Triangulates a survey plan (free points, breaklines and outlines) into a column set of
/// vertices and triangle indices; null when no surface can be made.
/// </summary>
internal interface ISurfaceBuilder
{
    ColumnSet Build(SurveyPlan plan);
}
