/*
 * Exports terrain asynchronously, either as an image or as elevation data, in the chosen format.
 */
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Export;

internal interface IExportService2
{
    Task ExportImage(TerrainImageExportFormat format);
    Task ExportElevation(TerrainElevationExportFormat format);
}
