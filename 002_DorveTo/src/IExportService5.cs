using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Export;

/// <summary>
/// The export formats that the user chose last, read and stored for the export pane.
/// </summary>
internal interface IExportService5
{
    Task<ExportFormatSettings> GetExportSettingContentAsync();

    Task SetSurveyExportFormatAsync(SurveyExportFormat exportFormat);

    Task SetTerrainImageExportFormatAsync(TerrainImageExportFormat exportFormat);

    Task SetStockPilePdfExportFormatAsync(StockpileExportFormat exportFormat);

    Task SetProfileExportFormatAsync(ProfileExportFormat exportFormat);
}
