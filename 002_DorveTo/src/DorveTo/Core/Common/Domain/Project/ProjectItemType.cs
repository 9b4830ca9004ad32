namespace DorveTo.Core.Common.Domain.Project
{
    /// <summary>
    /// The kinds of item a project holds.
    /// </summary>
    internal enum ProjectItemType
    {
        Boundary,
        Contour,
        Dem,
        Measurement,
        OffsetTerrainModifier,
        Orthophoto,
        Surface,
        SurveyLine,
        SurveyPoint,
        TinTerrainModifier,
        Position,
        CutFillMap,
        Multipoint,
        Profile,
        Water,
        Stockpile
    }
}
