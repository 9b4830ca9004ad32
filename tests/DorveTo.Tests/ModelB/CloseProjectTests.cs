using System.Collections.Generic;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.MessageBox;
using Xunit;

namespace DorveTo.Tests.ModelB
{
    /// <summary>
    /// Close project (job 6): ProjectService runs the checks before closing; a project with unsaved
    /// changes asks the user, and only No closes it without saving (Cancel keeps it open). A closed
    /// project is disposed, its slot emptied and the renderer started again. (Yes saves through the
    /// project file's cipher, whose key is hidden.)
    /// </summary>
    public class CloseProjectTests
    {
        [Theory]
        [InlineData(MessageBoxResult.Cancel, true)]
        [InlineData(MessageBoxResult.No, false)]
        public async Task AnEditedProjectClosesOnlyWhenTheUserDropsTheChanges(MessageBoxResult answer, bool staysOpen)
        {
            var calls = new List<string>();
            IOpenProject open = Stub<IOpenProject>.Create(("HasChanges", _ => true), ("Dispose", _ => { calls.Add("dispose"); return null; }));
            var slot = Stub<IEditableSlot>.Create(
                ("GetSelection", _ => open),
                ("SetSelection", a => { open = (IOpenProject)a[0]; return null; }));
            var dialogs = Stub<IFileDialogService>.Create(("ShowMessageBoxAsync", _ => { calls.Add("ask"); return Task.FromResult(answer); }));
            IProjectService5 projects = new ProjectService(null, null, null, null, Stub<IDropboxConnectionService>.Create(), null, null, dialogs, null, null,
                Stub<IRenderLifecycle>.Create(("Start", _ => { calls.Add("render"); return null; })),
                Stub<IActivityState>.Create(("IsActive", _ => true)), Stub<IProjectStorageState>.Create(), slot, null, null, null, null, null);

            var response = await projects.LoadSettingsAsync();

            Assert.Equal(staysOpen, response.GetFlag());
            Assert.Equal(staysOpen ? new[] { "ask" } : new[] { "ask", "render", "dispose" }, calls);
            Assert.Equal(staysOpen, open != null);
        }
    }
}
