/// <summary>
/// Hands out shared dependencies by type: connection settings, a logger, an HTTP client, a project
/// service, a settings reader, an API client and others. RegisterSyncService accepts the same
/// ISettingsReader type that GetSyncService returns.
/// </summary>
internal interface ClientOptions
{
    ConnectionSettings GetConfigService();
    ILogger2 GetLoggingService();
    IHttpClient GetNavigationService();
    IProjectService3 GetProjectService();
    ISettingsReader GetSyncService();
    ApiClientBase GetApiClient();
    IHttpHeaderParser GetRenderService();
    IAuthEvents GetExportService();
    IChangeTracker GetImportService();
    ITelemetrySession GetCacheService();
    IItemContainer GetMessagingService();
    void RegisterSyncService(
        ISettingsReader service);
}
