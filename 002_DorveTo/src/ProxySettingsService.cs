/*
 * Moves proxy settings between a DTO and a settings store. Reading copies the option, host, port,
 * user and password into a new DTO. Saving writes them back, then resets a dependent component and
 * closes the document session.
 */
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Proxy;
using DorveTo.Core.Engine.Feature.Contract.Feature.Proxy;

internal sealed class ProxySettingsService : IProxySettingsService {
    private readonly IResettable resettable;
    private readonly IDocumentSession documentSession;
    private readonly IProxySettings settingsService;

    public ProxySettingsService(IResettable resettable, IDocumentSession documentSession, IProxySettings settingsService) {
        this.resettable = resettable;
        this.documentSession = documentSession;
        this.settingsService = settingsService;
    }

    /// <summary>
    /// The work is synchronous; the already completed task only satisfies the async interface.
    /// </summary>
    Task<ProxySettingsDto> IProxySettingsService.GetProxySettingsAsync() {
        ProxySettingsDto proxySettings = new ProxySettingsDto();
        proxySettings.ActiveProxyServerOption = this.settingsService.GetProxyOption();
        proxySettings.ProxyHost = this.settingsService.GetProxyHost();
        proxySettings.ProxyPort = this.settingsService.GetProxyPort();
        proxySettings.ProxyUsername = this.settingsService.GetProxyUser();
        proxySettings.ProxyPassword = this.settingsService.GetProxyPassword();
        return Task.FromResult(proxySettings);
    }

    Task IProxySettingsService.SaveProxySettingsAsync(ProxySettingsDto settings) {
        this.settingsService.SetProxyOption(settings.ActiveProxyServerOption);
        // Connection details are written only for HttpProxy. For any other option, the stored
        // host, port, user and password keep their earlier values.
        if (settings.ActiveProxyServerOption == ProxyServerOption.HttpProxy) {
            this.settingsService.SetProxyHost(settings.ProxyHost);
            this.settingsService.SetProxyPort(settings.ProxyPort);
            this.settingsService.SetProxyUser(settings.ProxyUsername);
            this.settingsService.SetProxyPassword(settings.ProxyPassword);
        }
        // Reset and Close run only after the new values are stored, and they run on every save,
        // whatever option was chosen.
        this.resettable.Reset();
        this.documentSession.Close();
        return Task.CompletedTask;
    }
}
