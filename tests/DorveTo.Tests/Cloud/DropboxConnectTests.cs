using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Storage;
using DorveTo.Core.WPF.ViewModel.ViewModel.Dropbox;
using DorveTo.Tests.ModelB;
using DorveTo.Tests.Views;
using Xunit;

namespace DorveTo.Tests.Cloud
{
    /// <summary>
    /// Connect and disconnect Dropbox (job 47): DropboxConnectionService signs in through the
    /// Dropbox service (the sign-in is a stand-in here) and keeps the account's token in the
    /// connection store, which then holds the account; disconnecting drops the token and the
    /// account's project list is read again. The ribbon's "connect your Dropbox" button shows while no
    /// account is connected. Cancelling the sign-in while its loopback listener waits for the
    /// browser ends the wait.
    /// </summary>
    public class DropboxConnectTests
    {
        [Fact]
        public async Task ASignedInAccountIsConnectedAndDisconnectedAgain()
        {
            var signals = new List<string>();
            var dropbox = Stub<IDropboxService>.Create(
                ("GetAccountStatusAsync", _ => Task.FromResult(("token-1", true))),
                ("GetConnectedPairAsync", a => Task.FromResult(new ConnectedDropboxConnectionsPair
                {
                    PersonalAccount = ((IEnumerable<string>)a[0]).Select(token => new DropboxConnection(token, "a@b.c", DropboxAccountType.Personal, "Me", "/d", "", null, false)).FirstOrDefault(),
                })));
            var store = new DropboxConnectionStore(dropbox);
            IDropboxService2 connections = new DropboxConnectionService(
                Stub<IAsyncSignal>.Create(("SignalAsync", _ => { signals.Add("signed in"); return Task.CompletedTask; })),
                dropbox, store, store,
                Stub<AccountEvents>.Create(("RefreshDropboxProjects", _ => { signals.Add("projects"); return null; })),
                Stub<IObservableNotifier>.Create());

            await connections.ConnectStorageToDorveTo();
            var account = store.GetSecondaryConnection();
            Assert.Equal("token-1", account.RefreshToken);

            await connections.ConnectAsync(account);
            Assert.Null(store.GetSecondaryConnection());
            Assert.Equal(new[] { "signed in", "projects" }, signals);
        }

        [Fact]
        public async Task CancellingTheSignInAfterTheFirstRedirectEndsTheWait()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            using var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            using var cancel = new CancellationTokenSource();

            var wait = (Task)typeof(DropboxStorageService).GetMethod("ListenOAuth2Result", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(new DropboxStorageService(), new object[] { listener, cancel.Token });
            cancel.Cancel();

            await Assert.ThrowsAsync<TaskCanceledException>(() => wait.WaitAsync(TimeSpan.FromSeconds(5)));
        }

        [Fact]
        public void TheConnectButtonShowsWhileNoAccountIsConnected()
        {
            var dropbox = Stub<IDropboxService>.Create(("GetConnectedPairAsync", a => Task.FromResult(new ConnectedDropboxConnectionsPair
            {
                TeamAccount = ((IEnumerable<string>)a[0]).Select(token => new DropboxConnection(token, "a@b.c", DropboxAccountType.Team, "Co", "/d", "", null, false)).FirstOrDefault(),
            })));
            var store = new DropboxConnectionStore(dropbox);
            var button = new ConnectYourDropboxButtonViewModel(new AppState(), null, new DropboxConnectionService(
                Stub<IAsyncSignal>.Create(), dropbox, store, store, Stub<AccountEvents>.Create(), Stub<IObservableNotifier>.Create()));

            Assert.True(button.IsConnectYourDropboxButtonVisible);
            store.AddToken("token-1");
            Assert.False(button.IsConnectYourDropboxButtonVisible);
            store.RemoveToken("token-1");
            Assert.True(button.IsConnectYourDropboxButtonVisible);
        }
    }
}
