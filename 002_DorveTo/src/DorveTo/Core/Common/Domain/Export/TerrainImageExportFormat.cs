/*
 * Terrain image export formats, Tif (0) and Jp2 (1), each with its extension as a Description.
 */
namespace DorveTo.Core.Common.Domain.Export
{
    using System.ComponentModel;

    enum TerrainImageExportFormat
    {
        [Description(".tif")]
        Tif,

        [Description(".jp2")]
        Jp2,
    }
}
