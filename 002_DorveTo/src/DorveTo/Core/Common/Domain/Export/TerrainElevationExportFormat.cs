/*
 * Terrain elevation export has one format, Tif, described as ".tif".
 */
namespace DorveTo.Core.Common.Domain.Export
{
    using System.ComponentModel;

    enum TerrainElevationExportFormat
    {
        [Description(".tif")]
        Tif
    }
}
