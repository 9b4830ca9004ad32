/*
 * Builds a session's services from connection settings and uses a fallback wherever a setting
 * returns null. The constructor's order matters because later steps read earlier fields through
 * the getters. The logger is created before the settings reader is resolved. The settings reader
 * is set before the HTTP client fallback, the cache and the header parser use it. The HTTP client
 * is ready before the project service and API client receive it. RegisterSyncService can later
 * swap the settings reader.
 */
using System;

internal sealed class SurveyorSession : ClientOptions
{
    private readonly ILogger2 _logger;
    private readonly IHttpClient _httpClient;
    private readonly IItemContainer _itemContainer;
    private readonly IProjectService3 _projectService;
    private readonly ApiClientBase _apiClient;
    /// <summary>
    /// This field is not readonly because RegisterSyncService can replace it. Objects built in the
    /// constructor were already given the earlier reader.
    /// </summary>
    private ISettingsReader _settingsReader;
    private readonly ConnectionSettings _connectionSettings;
    private readonly ITelemetrySession _telemetrySession;
    private readonly IHttpHeaderParser _headerParser;
    private readonly IChangeTracker _changeTracker;
    private readonly IAuthEvents _authEvents;

    internal SurveyorSession(ConnectionSettings connectionSettings, bool enableDiagnostics = false)
    {
        _connectionSettings = connectionSettings;
        _logger = new SessionFactory(Guid.Empty,
            connectionSettings.GetPath(),
            connectionSettings.GetDescription(),
            connectionSettings.GetState(),
            connectionSettings.IsExpanded(),
            connectionSettings.IsSelectable(),
            connectionSettings.GetMetadata());

        var settingsReader = connectionSettings.GetRetryPolicy();
        if (settingsReader == null)
        {
            // GetLoggingService works at this point only because the logger was assigned just
            // above.
            settingsReader = ServiceLocator2.ResolveSettingsReader(GetLoggingService());
        }

        SetSyncService(settingsReader);

        var httpClient = connectionSettings.GetSerializer();
        if (httpClient == null)
        {
            // When the settings give no owner, the palette from the settings reader is used, so
            // the reader must already be set.
            httpClient = new DefaultHttpClient(connectionSettings.GetOwner() ?? GetSyncService().GetPalette());
        }

        _httpClient = httpClient;
        _changeTracker = new ReportBuilder();

        if (connectionSettings.GetLayout() != null)
        {
            // The telemetry session exists only when a layout is given; otherwise it stays null
            // and GetCacheService returns null.
            _telemetrySession = CacheSession.Create(connectionSettings, GetSyncService(), connectionSettings.GetLayout());
            // GetCacheService returns the session created on the line above, and a new
            // CacheStorage is used when that session has no item container.
            _itemContainer = GetCacheService()?.GetItemContainer()
                             ?? new CacheStorage(connectionSettings, GetSyncService(), connectionSettings.GetResponseHandler(), false);
        }
        else
        {
            _itemContainer = new CacheStorage(connectionSettings, GetSyncService(), connectionSettings.GetResponseHandler(), false);
        }

        // GetNavigationService returns the HTTP client chosen earlier in the constructor, so this
        // step has to come after that choice.
        _projectService = new ProjectService(GetNavigationService(), enableDiagnostics, connectionSettings.GetSession(), connectionSettings.GetBaseUri());
        _apiClient = new ApiClient(GetNavigationService());
        _authEvents = EventDispatcher.Instance();
        // The header parser comes from the settings first, then from the settings reader.
        _headerParser = connectionSettings.GetConnectionState() ?? GetSyncService().GetHeaderParser();

        // Diagnostics are switched on only after every field has been assigned.
        if (enableDiagnostics)
        {
            DiagnosticsMode.Enable();
        }
    }

    public ILogger2 GetLoggingService()
    {
        return _logger;
    }

    public IHttpClient GetNavigationService()
    {
        return _httpClient;
    }

    public IItemContainer GetMessagingService()
    {
        return _itemContainer;
    }

    public IProjectService3 GetProjectService()
    {
        return _projectService;
    }

    public ApiClientBase GetApiClient()
    {
        return _apiClient;
    }

    public ISettingsReader GetSyncService()
    {
        return _settingsReader;
    }

    private void SetSyncService(ISettingsReader settingsReader)
    {
        _settingsReader = settingsReader;
    }

    public ConnectionSettings GetConfigService()
    {
        return _connectionSettings;
    }

    public ITelemetrySession GetCacheService()
    {
        return _telemetrySession;
    }

    public IHttpHeaderParser GetRenderService()
    {
        return _headerParser;
    }

    public IChangeTracker GetImportService()
    {
        return _changeTracker;
    }

    public IAuthEvents GetExportService()
    {
        return _authEvents;
    }

    public static SurveyorSession Create(ConnectionSettings connectionSettings)
    {
        return new SurveyorSession(connectionSettings, false);
    }

    public void RegisterSyncService(ISettingsReader settingsReader)
    {
        SetSyncService(settingsReader);
    }
}
