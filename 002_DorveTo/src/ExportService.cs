/*
 * Answers IExportService5 calls by delegating each one to an injected IExportFormatSelector that
 * owns the stored formats. The settings method reads five formats into a new ExportFormatSettings.
 * Each setter writes one format through. No step awaits anything, so every task returned is
 * already complete.
 */
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Export;

internal sealed class ExportService : IExportService5
{
    #region Fields

    /// <summary>
    /// Assigned only in the constructor; a null argument is not rejected there.
    /// </summary>
    private readonly IExportFormatSelector _formatSelector;

    #endregion

    #region Constructors

    public ExportService(IExportFormatSelector formatSelector)
    {
        _formatSelector = formatSelector;
    }

    #endregion

    #region Methods

    /// <summary>
    /// The five selector reads run in sequence into one new object, which is then wrapped by
    /// Task.FromResult.
    /// </summary>
    [ExportAspect]
    Task<ExportFormatSettings> IExportService5.GetExportSettingContentAsync()
    {
        var settings = new ExportFormatSettings();
        settings.SetSurveyFormat(_formatSelector.GetSurveyFormat());
        settings.SetTerrainImageFormat(_formatSelector.GetTerrainImageFormat());
        settings.SetStockpileFormat(_formatSelector.GetStockpileFormat());
        settings.SetCutFillMapFormat(_formatSelector.GetCutFillMapFormat());
        settings.SetProfileFormat(_formatSelector.GetProfileFormat());
        return Task.FromResult(settings);
    }

    [ExportAspect]
    Task IExportService5.SetSurveyExportFormatAsync(SurveyExportFormat exportFormat)
    {
        _formatSelector.SetSurveyFormat(exportFormat);
        return Task.CompletedTask;
    }

    [ExportAspect]
    Task IExportService5.SetTerrainImageExportFormatAsync(TerrainImageExportFormat exportFormat)
    {
        _formatSelector.SetTerrainImageFormat(exportFormat);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Forwards to the selector's stockpile setter, which takes the same StockpileExportFormat
    /// type.
    /// </summary>
    [ExportAspect]
    Task IExportService5.SetStockPilePdfExportFormatAsync(StockpileExportFormat exportFormat)
    {
        _formatSelector.SetStockpileFormat(exportFormat);
        return Task.CompletedTask;
    }

    [ExportAspect]
    Task IExportService5.SetProfileExportFormatAsync(ProfileExportFormat exportFormat)
    {
        // Like the other setters, this writes immediately and returns Task.CompletedTask.
        _formatSelector.SetProfileFormat(exportFormat);
        return Task.CompletedTask;
    }

    #endregion
}
