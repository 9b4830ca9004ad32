/*
 * Keeps five export format choices (survey, terrain image, stockpile, cut/fill map and profile) in
 * step with drawing settings held on an event bus. The interface setters never write the fields
 * themselves. Each one only pushes the new value into the bus cache under its setting key. Each
 * field is assigned only by the subscription handler for that key, through its Store method. A
 * getter therefore returns whatever value the bus last delivered to this instance for that key,
 * and every change reaches the getters by that one route.
 */
using System;
using DorveTo.Core.Common.Domain.Export;

internal sealed class ExportFormatSink : IExportFormatSelector
{
    /// <summary>
    /// Kept after construction because the explicit interface setters publish through it.
    /// </summary>
    private readonly EventBus eventBus;

    /// <summary>
    /// Initial values handed to the bus alongside each key in the constructor; being static, they
    /// are shared by every instance.
    /// </summary>
    private static readonly SurveyExportFormat DefaultSurveyFormat;
    private static readonly TerrainImageExportFormat DefaultTerrainImageFormat;
    private static readonly StockpileExportFormat DefaultStockpileFormat;
    private static readonly CutFillMapExportFormat DefaultCutFillMapFormat;
    private static readonly ProfileExportFormat DefaultProfileFormat;

    /// <summary>
    /// Current selections; written only by the Store methods, which are reached only from the
    /// subscription handlers, and read by the public getters.
    /// </summary>
    private SurveyExportFormat surveyFormat;
    private TerrainImageExportFormat terrainImageFormat;
    private StockpileExportFormat stockpileFormat;
    private CutFillMapExportFormat cutFillMapFormat;
    private ProfileExportFormat profileFormat;

    /// <summary>Each stored format follows its setting key on the bus, starting from its default.</summary>
    public ExportFormatSink(EventBus eventBus)
    {
        this.eventBus = eventBus;
        // Cache gets the key and its default; the subscription then routes each value the bus
        // publishes for that key to the matching handler and on into its field.
        eventBus.Cache(DrawingSettingKey.SurveyExportFormat, DefaultSurveyFormat).Subscribe(OnSurveyFormatChanged);
        eventBus.Cache(DrawingSettingKey.TerrainImageExportFormat, DefaultTerrainImageFormat).Subscribe(OnTerrainImageFormatChanged);
        eventBus.Cache(DrawingSettingKey.StockpileExportFormat, DefaultStockpileFormat).Subscribe(OnStockpileFormatChanged);
        eventBus.Cache(DrawingSettingKey.CutFillMapExportFormat, DefaultCutFillMapFormat).Subscribe(OnCutFillMapFormatChanged);
        eventBus.Cache(DrawingSettingKey.ProfileExportFormat, DefaultProfileFormat).Subscribe(OnProfileFormatChanged);
    }

    public SurveyExportFormat GetSurveyFormat()
    {
        return surveyFormat;
    }

    /// <summary>
    /// The only place surveyFormat is assigned; the other four Store methods follow the same
    /// pattern for their own fields.
    /// </summary>
    private void StoreSurveyFormat(SurveyExportFormat format)
    {
        surveyFormat = format;
    }

    public TerrainImageExportFormat GetTerrainImageFormat()
    {
        return terrainImageFormat;
    }

    private void StoreTerrainImageFormat(TerrainImageExportFormat format)
    {
        terrainImageFormat = format;
    }

    public StockpileExportFormat GetStockpileFormat()
    {
        return stockpileFormat;
    }

    private void StoreStockpileFormat(StockpileExportFormat format)
    {
        stockpileFormat = format;
    }

    public CutFillMapExportFormat GetCutFillMapFormat()
    {
        return cutFillMapFormat;
    }

    private void StoreCutFillMapFormat(CutFillMapExportFormat format)
    {
        cutFillMapFormat = format;
    }

    public ProfileExportFormat GetProfileFormat()
    {
        return profileFormat;
    }

    private void StoreProfileFormat(ProfileExportFormat format)
    {
        profileFormat = format;
    }

    /// <summary>
    /// Does not change surveyFormat directly, so GetSurveyFormat shows the new value only once the
    /// bus has delivered it to OnSurveyFormatChanged.
    /// </summary>
    void IExportFormatSelector.SetSurveyFormat(SurveyExportFormat format)
    {
        eventBus.SetCache(DrawingSettingKey.SurveyExportFormat, format);
    }

    void IExportFormatSelector.SetTerrainImageFormat(TerrainImageExportFormat format)
    {
        eventBus.SetCache(DrawingSettingKey.TerrainImageExportFormat, format);
    }

    void IExportFormatSelector.SetStockpileFormat(StockpileExportFormat format)
    {
        eventBus.SetCache(DrawingSettingKey.StockpileExportFormat, format);
    }

    void IExportFormatSelector.SetCutFillMapFormat(CutFillMapExportFormat format)
    {
        eventBus.SetCache(DrawingSettingKey.CutFillMapExportFormat, format);
    }

    void IExportFormatSelector.SetProfileFormat(ProfileExportFormat format)
    {
        eventBus.SetCache(DrawingSettingKey.ProfileExportFormat, format);
    }

    /// <summary>
    /// Subscription callback registered in the constructor; the four handlers below work the same
    /// way, so the bus is the single source of each field.
    /// </summary>
    private void OnSurveyFormatChanged(SurveyExportFormat format)
    {
        StoreSurveyFormat(format);
    }

    private void OnTerrainImageFormatChanged(TerrainImageExportFormat format)
    {
        StoreTerrainImageFormat(format);
    }

    private void OnStockpileFormatChanged(StockpileExportFormat format)
    {
        StoreStockpileFormat(format);
    }

    private void OnCutFillMapFormatChanged(CutFillMapExportFormat format)
    {
        StoreCutFillMapFormat(format);
    }

    private void OnProfileFormatChanged(ProfileExportFormat format)
    {
        StoreProfileFormat(format);
    }
}
