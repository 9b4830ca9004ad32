/// <summary>
/// How the corners of an offset line are joined.
/// </summary>
internal enum AnalysisProfile
{
    Miter,
    Round
}
