using System.Collections.Generic;
using DorveTo.Core.Common.Domain.CoordinateSystem;

/// <summary>
/// One raster to import: its path, the unit text and coordinate system read from it, its plan
/// bounds, the files it is made of, whether it holds elevations, its description and its cell
/// size in metres.
/// </summary>
internal sealed class ImportItem
{
    private readonly string filePath;
    private readonly string unitText;
    private readonly HorizontalCoordinateSystem coordinateSystem;
    private readonly Rectangle2 bounds;
    private readonly IReadOnlyList<string> filePaths;
    private readonly bool isElevationData;
    private readonly string description;
    private readonly double resolution;

    public ImportItem(string filePath, string unitText, HorizontalCoordinateSystem coordinateSystem, Rectangle2 bounds, IReadOnlyList<string> filePaths, bool isElevationData, string description, double resolution)
    {
        this.filePath = filePath;
        this.unitText = unitText;
        this.coordinateSystem = coordinateSystem;
        this.bounds = bounds;
        this.filePaths = filePaths;
        this.isElevationData = isElevationData;
        this.description = description;
        this.resolution = resolution;
    }

    public string GetFilePath() => filePath;

    public HorizontalCoordinateSystem GetCoordinateSystem() => coordinateSystem;

    public Rectangle2 GetBounds() => bounds;

    public IReadOnlyList<string> GetBoundingInformation() => filePaths;

    public bool IsElevationData() => isElevationData;

    public string GetDescription() => description;

    public double GetResolution() => resolution;
}
