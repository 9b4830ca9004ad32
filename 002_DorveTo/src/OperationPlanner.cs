using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The items of a project that a project operation runs over: every item list of the project, in
/// the order the project declares them. A list that an older file left out (null) adds nothing.
/// </summary>
internal static class OperationPlanner
{
    public static IReadOnlyList<TerrainLayerBase> CollectLayers(SurveyProject project)
    {
        var lists = new IEnumerable<TerrainLayerBase>[]
        {
            project.Boundaries, project.Contours, project.Dems, project.OffsetTerrainModifiers, project.Orthophotos,
            project.Surfaces, project.SurveyLines, project.SurveyPoints, project.TinTerrainModifiers, project.Positions,
            project.Measurements, project.CutFillMaps, project.Multipoints, project.Profiles, project.WaterItems,
            project.StockpileItems
        };
        return lists.Where(list => list != null).SelectMany(list => list).ToList();
    }

    /// <summary>
    /// The same items, as the loader counts them for its progress.
    /// </summary>
    public static IReadOnlyList<TerrainLayerBase> PlanLayers(SurveyProject project) => CollectLayers(project);
}
