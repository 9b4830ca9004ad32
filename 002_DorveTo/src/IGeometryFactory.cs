/// <summary>
/// Creates an elevation result at float x, y, and blob content from a grid.
/// </summary>
internal interface IGeometryFactory {
    ElevationResult CreateElevation(ElevationGrid grid, float x, float y);
    BlobContentBase CreateContent(SurveyGrid2 grid);
}
