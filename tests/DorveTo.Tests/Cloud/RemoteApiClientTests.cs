using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

namespace DorveTo.Tests.Cloud
{
    /// <summary>The web API client hands back an error status as a response, and a host that can't be reached as none.</summary>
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

            IHttpApiClient client = new RemoteApiClient(null);
            var response = await client.GetAsync(prefix + "api/licence");
            await served;

            Assert.NotNull(response);
            Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
            Assert.False(response.IsSuccessStatusCode);
        }

        [Fact]
        public async Task UnreachableHostGivesNoResponse()
        {
            IHttpApiClient client = new RemoteApiClient(null);
            var response = await client.PostAsync($"http://127.0.0.1:{FreePort()}/api/report", new StringContent("{}"));

            Assert.Null(response);
        }
    }
}
