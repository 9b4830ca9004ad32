using System;
using System.Net;
using System.Net.Sockets;
using System.Reactive.Linq;
using System.Text;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.ProductVersion;
using Xunit;

namespace DorveTo.Tests.ModelB
{
    /// <summary>
    /// Update product (job 52): the version check reads the package page on this machine only, and
    /// takes the first version that the page names; no page gives the idle version.
    /// </summary>
    [Collection(nameof(UpdateCheckTests))]
    public class UpdateCheckTests
    {
        [Fact]
        public async Task LatestVersionIsReadFromThePackagePage()
        {
            var port = FreePort();
            using var listener = new HttpListener();
            listener.Prefixes.Add($"http://localhost:{port}/package/");
            listener.Start();
            var served = Task.Run(async () =>
            {
                var context = await listener.GetContextAsync();
                var page = Encoding.UTF8.GetBytes("<a href=\"https://www.nuget.org/packages/2.3.4/\">2.3.4</a>");
                context.Response.OutputStream.Write(page, 0, page.Length);
                context.Response.Close();
                return context.Request.Url.AbsolutePath;
            });

            VersionWatcher.PackageFeedUrl = $"http://localhost:{port}/package/";
            IAppVersionSource watcher = new VersionWatcher();
            var latest = await watcher.ObserveAppVersion().FirstAsync().Timeout(TimeSpan.FromSeconds(20));

            Assert.Equal("/package/DorveTo", await served);
            Assert.Equal(new AppVersion(2, 3, 4), latest);
        }

        [Fact]
        public async Task NoPackagePageGivesTheIdleVersion()
        {
            VersionWatcher.PackageFeedUrl = $"http://localhost:{FreePort()}/package/";
            IAppVersionSource watcher = new VersionWatcher();

            var latest = await watcher.ObserveAppVersion().FirstAsync().Timeout(TimeSpan.FromSeconds(20));

            Assert.True(latest == AppVersion.Idle);
        }

        private static int FreePort()
        {
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            var port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            return port;
        }
    }
}
