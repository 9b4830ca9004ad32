/*
 * Keeps one export format choice per export kind in five private fields, each reached through a
 * get and set pair. Setters store values unchecked; before any set, a getter returns the field
 * type's default value.
 */
using System;
using DorveTo.Core.Common.Domain.Export;

/// <summary>
/// Serializable makes the runtime's serializers save these private fields by name, so renaming a
/// field changes the serialized form.
/// </summary>
[Serializable]
internal sealed class ExportFormatSettings {
    private SurveyExportFormat surveyFormat;
    private TerrainImageExportFormat terrainImageFormat;
    private StockpileExportFormat stockpileFormat;
    private CutFillMapExportFormat cutFillMapFormat;
    private ProfileExportFormat profileFormat;
    public SurveyExportFormat GetSurveyFormat()
    { return surveyFormat; }
    public void SetSurveyFormat(SurveyExportFormat format)
    { surveyFormat = format; }
    public TerrainImageExportFormat GetTerrainImageFormat()
    { return terrainImageFormat; }
    public void SetTerrainImageFormat(TerrainImageExportFormat format)
    { terrainImageFormat = format; }
    public StockpileExportFormat GetStockpileFormat()
    { return stockpileFormat; }
    public void SetStockpileFormat(StockpileExportFormat format)
    { stockpileFormat = format; }
    public CutFillMapExportFormat GetCutFillMapFormat()
    { return cutFillMapFormat; }
    public void SetCutFillMapFormat(CutFillMapExportFormat format)
    { cutFillMapFormat = format; }
    public ProfileExportFormat GetProfileFormat()
    { return profileFormat; }
    public void SetProfileFormat(ProfileExportFormat format)
    { profileFormat = format; }
}
