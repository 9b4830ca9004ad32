using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reactive.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.ProductVersion;
using Xunit;

namespace DorveTo.Tests.ModelB
{
    /// <summary>
    /// Update product (job 52): the version check reads the package page on this machine only, and
    /// takes the first version that the page names; no page gives the idle version. When the
    /// updater's check finds an update, Update starts the updater once the user agrees.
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

        [Fact]
        public async Task UpdateStartsTheUpdaterWhenItsCheckFoundANewerVersion()
        {
            // On Linux the updater beside the program is a script that logs each start and reports
            // an update (exit code 0).
            var updater = (string)typeof(UpdateChecker).GetField("UpdaterPath", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            var log = updater + ".log";
            File.WriteAllText(updater, "#!/bin/sh\necho \"$1\" >> '" + log + "'\n");
            File.SetUnixFileMode(updater, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            try
            {
                IAsyncOperation update = new AsyncOperation(new UpdateChecker(Stub<IFileDialogService>.Create(("ConfirmOverwriteAsync", _ => Task.FromResult(true)))));
                Assert.True(await update.TryCompleteAsync());

                // What the activation pane's Update command runs (the command itself needs WPF's dispatcher).
                await update.StartAsync();

                await Until(() => File.ReadAllLines(log).Length == 2);
                Assert.NotEqual(File.ReadAllLines(log)[0], File.ReadAllLines(log)[1]);
            }
            finally
            {
                File.Delete(updater);
                File.Delete(log);
            }
        }

        private static async Task Until(Func<bool> condition)
        {
            for (var i = 0; i < 200 && !condition(); i++)
            {
                await Task.Delay(50);
            }

            Assert.True(condition());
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
