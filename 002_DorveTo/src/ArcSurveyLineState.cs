/// <summary>
/// The step of drawing an arc: its start point, its end point, then the point it bulges through.
/// </summary>
internal enum ArcSurveyLineState
{
    SettingStartPoint,
    SettingEndPoint,
    SettingArcPoint
}
