using System.Collections.Generic;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Proxy;
using DorveTo.Core.Engine.Feature.Contract.Feature.Proxy;
using Newtonsoft.Json;
using Xunit;

namespace DorveTo.Tests.ModelB
{
    /// <summary>
    /// Job 55 (proxy): ProxySettingsService on the program's proxy store. Leaving the HTTP proxy
    /// keeps the host and port stored for it; every save resets the connections and closes the
    /// licence session. (Saving an HTTP proxy stores its password under a hidden key: not here.)
    /// </summary>
    public class ProxySettingsTests
    {
        [Fact]
        public async Task ChoosingNoProxyKeepsTheStoredHttpProxyAndResetsTheSession()
        {
            var stored = new ProxyConfigStore(new Settings());
            IProxySettings proxy = stored;
            proxy.SetProxyOption(ProxyServerOption.HttpProxy);
            proxy.SetProxyHost("10.0.0.2");
            proxy.SetProxyPort(8080);
            var calls = new List<string>();
            IProxySettingsService service = new ProxySettingsService(
                Stub<IResettable>.Create(("Reset", _ => { calls.Add("reset"); return null; })),
                Stub<IDocumentSession>.Create(("Close", _ => { calls.Add("close"); return null; })),
                stored);

            await service.SaveProxySettingsAsync(new ProxySettingsDto { ActiveProxyServerOption = ProxyServerOption.NoProxy, ProxyHost = "other", ProxyPort = 1 });
            var read = await service.GetProxySettingsAsync();

            Assert.Equal(ProxyServerOption.NoProxy, read.ActiveProxyServerOption);
            Assert.Equal(("10.0.0.2", 8080), (read.ProxyHost, read.ProxyPort));
            Assert.Equal(new[] { "reset", "close" }, calls);
        }

        /// <summary>Settings kept as JSON text in memory, as the program's settings file keeps them.</summary>
        private sealed class Settings : ISettingsStore2
        {
            private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

            public T GetValue<T>(string key) => JsonConvert.DeserializeObject<T>(_values[key]);
            public void SetValue<T>(string key, T value) => _values[key] = JsonConvert.SerializeObject(value);
            public string GetValue(string key) => _values[key];
            public void SetValue(string key, string value) => _values[key] = value;
            public bool Contains(string key) => _values.ContainsKey(key);
            public void Remove(string key) => _values.Remove(key);
        }
    }
}
