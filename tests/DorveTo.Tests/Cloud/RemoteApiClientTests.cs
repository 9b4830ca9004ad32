using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Proxy;
using DorveTo.Tests.ModelB;
using Xunit;

namespace DorveTo.Tests.Cloud
{
    /// <summary>The web API client hands back an error status as a response, and a host that can't be reached as none; with an HTTP proxy chosen, requests go through it.</summary>
    public class RemoteApiClientTests
    {
        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        [Fact]
        public async Task ErrorStatusComesBackAsTheResponse()
        {
            var prefix = $"http://127.0.0.1:{FreePort()}/";
            using var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            var served = Task.Run(async () =>
            {
                var context = await listener.GetContextAsync();
                context.Response.StatusCode = 500;
                context.Response.Close();
            });

            IHttpApiClient client = new RemoteApiClient(Stub<IProxySettings>.Create());
            var response = await client.GetAsync(prefix + "api/licence");
            await served;

            Assert.NotNull(response);
            Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
            Assert.False(response.IsSuccessStatusCode);
        }

        [Fact]
        public async Task RequestsGoThroughTheChosenHttpProxy()
        {
            var proxy = new TcpListener(IPAddress.Loopback, 0);
            proxy.Start();
            var served = Task.Run(async () =>
            {
                using var connection = await proxy.AcceptTcpClientAsync();
                var stream = connection.GetStream();
                var buffer = new byte[4096];
                var request = Encoding.ASCII.GetString(buffer, 0, await stream.ReadAsync(buffer));
                await stream.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"));
                return request;
            });

            IHttpApiClient client = new RemoteApiClient(Stub<IProxySettings>.Create(
                ("GetProxyOption", _ => ProxyServerOption.HttpProxy),
                ("GetProxyHost", _ => "127.0.0.1"),
                ("GetProxyPort", _ => ((IPEndPoint)proxy.LocalEndpoint).Port),
                ("GetProxyUser", _ => ""),
                ("GetProxyPassword", _ => "")));
            var response = await client.GetAsync("http://api.dorveto.invalid/logo");
            proxy.Stop();

            Assert.NotNull(response);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.StartsWith("GET http://api.dorveto.invalid/logo HTTP/1.1", await served);
        }

        [Fact]
        public async Task UnreachableHostGivesNoResponse()
        {
            IHttpApiClient client = new RemoteApiClient(Stub<IProxySettings>.Create());
            var response = await client.PostAsync($"http://127.0.0.1:{FreePort()}/api/report", new StringContent("{}"));

            Assert.Null(response);
        }
    }
}
