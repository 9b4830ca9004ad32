using System.Threading.Tasks;

/// <summary>
/// Offsets the heights of the selected rasters.
/// </summary>
internal interface RasterOffsetFeatureService
{
    Task ApplyOffsetAsync(double offset);
}
