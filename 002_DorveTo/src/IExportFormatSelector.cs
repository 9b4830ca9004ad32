/*
 * Gets and sets one export format per output kind: cut-fill map, profile, stockpile, survey and
 * terrain image. Each kind has its own enum type and a matching getter and setter pair.
 */
using DorveTo.Core.Common.Domain.Export;

internal interface IExportFormatSelector
{
    CutFillMapExportFormat GetCutFillMapFormat();

    ProfileExportFormat GetProfileFormat();

    StockpileExportFormat GetStockpileFormat();

    SurveyExportFormat GetSurveyFormat();

    TerrainImageExportFormat GetTerrainImageFormat();

    void SetCutFillMapFormat(CutFillMapExportFormat format);

    void SetProfileFormat(ProfileExportFormat format);

    void SetStockpileFormat(StockpileExportFormat format);

    void SetSurveyFormat(SurveyExportFormat format);

    void SetTerrainImageFormat(TerrainImageExportFormat format);
}
