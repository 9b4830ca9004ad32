using System.Collections.Generic;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.MessageBox;
using DorveTo.Tests.Views;
using DorveTo.Vs.WPF.ViewModel.Backstage;
using Xunit;

namespace DorveTo.Tests.ModelB
{
    /// <summary>
    /// Close project and exit (job 6): ProjectService runs the checks before closing; a project with
    /// unsaved changes asks the user, and only No closes it without saving (Cancel keeps it open). A
    /// closed project is disposed, its slot emptied and the renderer started again. Exiting closes
    /// the project first, then asks the shutdown check. (Yes saves through the project file's
    /// cipher, whose key is hidden; the shutdown itself and the window are WPF's.)
    /// </summary>
    public class CloseProjectTests
    {
        private readonly List<string> _calls = new List<string>();
        private IOpenProject _open;

        private IProjectService5 EditedProject(MessageBoxResult answer)
        {
            _open = Stub<IOpenProject>.Create(("HasChanges", _ => true), ("Dispose", _ => { _calls.Add("dispose"); return null; }));
            var slot = Stub<IEditableSlot>.Create(
                ("GetSelection", _ => _open),
                ("SetSelection", a => { _open = (IOpenProject)a[0]; return null; }));
            var dialogs = Stub<IFileDialogService>.Create(("ShowMessageBoxAsync", _ => { _calls.Add("ask"); return Task.FromResult(answer); }));
            return new ProjectService(null, null, null, null, Stub<IDropboxConnectionService>.Create(), null, null, dialogs, null, null,
                Stub<IRenderLifecycle>.Create(("Start", _ => { _calls.Add("render"); return null; })),
                Stub<IActivityState>.Create(("IsActive", _ => true)), Stub<IProjectStorageState>.Create(), slot, null, null, null, null, null);
        }

        [Theory]
        [InlineData(MessageBoxResult.Cancel, true)]
        [InlineData(MessageBoxResult.No, false)]
        public async Task AnEditedProjectClosesOnlyWhenTheUserDropsTheChanges(MessageBoxResult answer, bool staysOpen)
        {
            var projects = EditedProject(answer);

            var response = await projects.LoadSettingsAsync();

            Assert.Equal(staysOpen, response.GetFlag());
            Assert.Equal(staysOpen ? new[] { "ask" } : new[] { "ask", "render", "dispose" }, _calls);
            Assert.Equal(staysOpen, _open != null);
        }

        [Theory]
        [InlineData(MessageBoxResult.Cancel, false)]
        [InlineData(MessageBoxResult.No, true)]
        public async Task TheApplicationExitsOnlyOnceTheEditedProjectIsClosed(MessageBoxResult answer, bool exits)
        {
            var backstage = new VsBackstageViewModel(new AppState(), new ShutdownService(new InterceptedSurveyService(null, new UsageReporter())),
                Stub<IAsyncInitializer2>.Create(), Stub<IStartStop>.Create(), EditedProject(answer), Stub<IViewModelFactory>.Create(),
                Stub<IAsyncInitializer3>.Create(), Stub<IProjectOperations>.Create(), Stub<IStartupService>.Create());

            Assert.Equal(exits, await backstage.ExitApplication());
            Assert.Equal(exits, _open == null);
        }
    }
}
