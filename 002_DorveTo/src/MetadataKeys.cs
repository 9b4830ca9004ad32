/// <summary>
/// Names of the GDAL metadata items that the raster validator writes into the rasters it converts
/// (the layer number of a compound or horizontal system, and the mark of its own output), and that
/// the raster readers look up.
/// </summary>
internal static class MetadataKeys
{
    public const string CompoundLayerKey = "COMPOUND_CS_LAYER";

    public const string HorizontalLayerKey = "HORIZONTAL_CS_LAYER";

    public const string SourceKey = "SOURCE";

    public const string SourceValue = "RasterValidator";

    public const string Units = "UNITS";

    public const string Projection = "PROJECTION";
}
