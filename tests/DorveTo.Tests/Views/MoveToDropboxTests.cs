using System;
using System.Collections.Generic;
using System.IO;
using System.Reactive.Subjects;
using System.Reflection;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Project;
using DorveTo.Core.Common.Domain.Storage;
using DorveTo.Core.WPF.ViewModel.ViewModel.Dropbox;
using DorveTo.Tests.ModelB;
using Xunit;

namespace DorveTo.Tests.Views
{
    /// <summary>
    /// Job 48 (move a project to the team Dropbox): the menu offers the move while the project is
    /// local, and the move saves the project in a folder of its name in the Dropbox home, copies its
    /// data beside it, points the data at the copies, saves again and drops the old file.
    /// </summary>
    public sealed class MoveToDropboxTests : IDisposable
    {
        private readonly string _folder = Directory.CreateTempSubdirectory().FullName;

        public void Dispose() => Directory.Delete(_folder, true);

        [Fact]
        public async Task ALocalProjectMovesWithItsDataIntoTheTeamDropbox()
        {
            typeof(AppPaths).GetField("entryAssembly", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, typeof(AppPaths).Assembly);
            var dropbox = Path.Combine(_folder, "Dropbox");
            var team = new DropboxConnection("token", "a@b.c", DropboxAccountType.Team, "Survey Co", dropbox, "Team", null, false);
            Directory.CreateDirectory(Path.Combine(dropbox, "Team"));
            var project = Path.Combine(_folder, "Site", "Site.vs");
            var data = Path.Combine(_folder, "Site", "ground.tif");
            Directory.CreateDirectory(Path.GetDirectoryName(project));
            File.WriteAllText(project, "old");
            File.WriteAllText(data, "tif");

            var connections = Stub<IDropboxConnectionService>.Create(
                ("GetPrimaryConnection", _ => team),
                ("ObserveConnections", _ => new BehaviorSubject<DropboxConnection>(team)),
                ("ObserveActiveConnections", _ => new BehaviorSubject<DropboxConnection>(null)));
            var query = new ProjectStorageResolver(connections);
            IProjectStorageQuery storage = query;
            var state = Stub<IProjectStorageState>.Create(
                ("GetLocation", _ => project),
                ("ObserveStorageInfo", _ => new BehaviorSubject<ProjectStorageInfo>(storage.GetStorageInfo(project))));
            var saved = new List<string>();
            var cache = Stub<Cache2>.Create(
                ("SaveProjectAsync", a =>
                {
                    var info = (ProjectStorageInfo)a[0];
                    File.WriteAllText(info.LocalFileFullName, "project");
                    saved.Add(info.ProjectStorageType + " " + info.StorageFileRelativeToRootName);
                    return Task.FromResult(new SaveResponse());
                }),
                ("SaveCurrentProjectAsync", _ => { saved.Add("again"); return Task.FromResult(new SaveResponse()); }));
            var source = Stub<IInputStatus>.Create(("GetValidatedFile", _ => new TextFlag(data, true)));
            var repointed = new List<string>();
            var recent = new List<string>();
            var service = new ProjectSharingService2(null, connections, null, null, state,
                Stub<IStyleWriter>.Create(("SetStyleSource", a => { repointed.Add(((TextFlag)a[1]).GetText()); return null; })),
                null, cache, query, null,
                Stub<IDataProvider>.Create(("GetSources", _ => new[] { source })),
                Stub<AccountEvents>.Create(
                    ("PinProject", a => { recent.Add("pin " + a[0]); return null; }),
                    ("UnregisterProject", a => { recent.Add("drop " + a[0]); return null; })));
            var menu = new MoveToDropboxButtonsViewModel(new AppState(), service, service);

            Assert.True(menu.IsMoveToTeamDropboxButtonVisible);
            Assert.False(menu.IsMoveToPersonalDropboxButtonVisible);
            Assert.Contains("Survey Co", menu.MoveToTeamDropboxButtonHeader);
            await ((DropboxProjectFeatureService)service).SyncAsync();

            var moved = Path.Combine(dropbox, "Team", "Site");
            var relative = storage.GetStorageInfo(Path.Combine(moved, "Site.vs")).StorageFileRelativeToRootName;
            Assert.Equal(new[] { "DropboxTeam " + relative, "again" }, saved);
            Assert.Equal("tif", File.ReadAllText(Path.Combine(moved, "ground.tif")));
            Assert.Equal(new[] { Path.Combine(moved, "ground.tif") }, repointed);
            Assert.False(File.Exists(project));
            Assert.Equal(new[] { "pin " + relative, "drop " + project }, recent);
        }
    }
}
