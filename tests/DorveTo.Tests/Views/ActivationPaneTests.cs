using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Activation;
using DorveTo.Core.Resources.L10N.Biz;
using DorveTo.Core.WPF.ViewModel.Activation;
using DorveTo.Core.WPF.ViewModel.Contract;
using DorveTo.Tests.ModelB;
using Xunit;

namespace DorveTo.Tests.Views
{
    /// <summary>
    /// The account and licence pane (jobs 50 and 51): a warning or error status of the licence
    /// brings the pane up; signed out, it offers the sign-in, signed in it shows the user's name;
    /// its buttons reach the session (sign in, portal, sign out) and the licence (sync, check,
    /// activate, refresh).
    /// </summary>
    public class ActivationPaneTests
    {
        [Fact]
        public void TheLicenceStatusDecidesThePaneAndTheButtonsReachTheirServices()
        {
            var calls = new List<string>();
            Task Log(string name) { calls.Add(name); return Task.CompletedTask; }
            var pane = new ActivationViewModel(
                Stub<IConnectionControl>.Create(("ConnectAsync", _ => Log("sync")), ("ReconnectAsync", _ => Log("check")),
                    ("ResetAsync", _ => Log("activate")), ("DisconnectAsync", _ => Log("refresh"))),
                Stub<IAsyncLifecycle>.Create(("Start", _ => Log("sign in")), ("Stop", _ => Log("portal")), ("Restart", _ => Log("sign out"))),
                Stub<IAppVersionSource>.Create(), Stub<IAsyncOperation>.Create());
            var shown = new List<bool>();
            pane.MustShowActivationPaneObservable.Subscribe(shown.Add);

            ((IActivationViewModelService)pane).SetActivationInfo(new ActivationViewInfo { IsAuthenticated = false, IsErrorActivationStatus = true });
            Assert.True(pane.MustShowSignIn);
            Assert.Equal(LicenseResources.SignInIdentityHyperLinkText, pane.SignInIdentityHyperLinkText);
            ((IActivationViewModelService)pane).SetActivationInfo(new ActivationViewInfo { IsAuthenticated = true, IdentityFullName = "Ann Surveyor" });
            Assert.False(pane.MustShowSignIn);
            Assert.Equal("Ann Surveyor", pane.SignInIdentityHyperLinkText);
            Assert.Equal(new[] { true, false }, shown);

            foreach (var command in new[] { pane.SignInCommand, pane.GoToAccountPortalCommand, pane.SignOutCommand, pane.SyncActivationInfoCommand,
                         pane.CheckActivationStatusCommand, pane.ProcessActivationCommand, pane.RefreshActivationCommand })
            {
                command.Execute(null);
            }
            Assert.Equal(new[] { "sign in", "portal", "sign out", "sync", "check", "activate", "refresh" }, calls);
        }
    }
}
