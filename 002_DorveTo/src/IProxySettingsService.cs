/// <summary>
/// Loads and saves proxy settings as a ProxySettingsDto, both asynchronously.
/// </summary>
interface IProxySettingsService {
    System.Threading.Tasks.Task<DorveTo.Core.Engine.Feature.Contract.Feature.Proxy.ProxySettingsDto> GetProxySettingsAsync();
    System.Threading.Tasks.Task SaveProxySettingsAsync(DorveTo.Core.Engine.Feature.Contract.Feature.Proxy.ProxySettingsDto settings);
}
