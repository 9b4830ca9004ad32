using System.Linq;

/// <summary>
/// Reads what a volume feature holds for one terrain state: its measured record and its plan area,
/// and its outline as a group for point-in-area tests.
/// </summary>
internal static class GridFilterFactory
{
    /// <summary>
    /// The feature's record that has the terrain state on either side: first when the state is the
    /// measured one, second when it is the reference. Null when the feature has none.
    /// </summary>
    public static MeasurementRecord2 FindRecord(HighlightFeature feature, int index)
    {
        return feature.GetRecords().FirstOrDefault(record => record.GetFirstIndex() == index || record.GetSecondIndex() == index);
    }

    /// <summary>
    /// The plan (2D) area inside the feature's outline.
    /// </summary>
    public static double GetArea(HighlightFeature feature)
    {
        return GeometryExtensions5.ComputeArea(feature.GetOutline());
    }

    /// <summary>
    /// The feature's outline as a group with no holes; null when the outline cannot form a polygon.
    /// </summary>
    public static ItemGroup CreateGroup(HighlightFeature feature)
    {
        return SurveyItemFactory.ToItemGroup(feature.GetOutline());
    }
}
