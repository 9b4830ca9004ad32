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

        private readonly List<string> _saved = new List<string>();
        private readonly List<string> _repointed = new List<string>();
        private readonly List<string> _recent = new List<string>();
        private readonly List<string> _told = new List<string>();
        private string _dropbox, _project, _data;
        private IProjectStorageQuery _storage;

        private ProjectSharingService2 Service()
        {
            typeof(AppPaths).GetField("entryAssembly", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, typeof(AppPaths).Assembly);
            _dropbox = Path.Combine(_folder, "Dropbox");
            var team = new DropboxConnection("token", "a@b.c", DropboxAccountType.Team, "Survey Co", _dropbox, "Team", null, false);
            Directory.CreateDirectory(Path.Combine(_dropbox, "Team"));
            _project = Path.Combine(_folder, "Site", "Site.vs");
            _data = Path.Combine(_folder, "Site", "ground.tif");
            Directory.CreateDirectory(Path.GetDirectoryName(_project));
            File.WriteAllText(_project, "old");
            File.WriteAllText(_data, "tif");

            var connections = Stub<IDropboxConnectionService>.Create(
                ("GetPrimaryConnection", _ => team),
                ("ObserveConnections", _ => new BehaviorSubject<DropboxConnection>(team)),
                ("ObserveActiveConnections", _ => new BehaviorSubject<DropboxConnection>(null)));
            var query = new ProjectStorageResolver(connections);
            _storage = query;
            var state = Stub<IProjectStorageState>.Create(
                ("GetLocation", _ => _project),
                ("ObserveStorageInfo", _ => new BehaviorSubject<ProjectStorageInfo>(_storage.GetStorageInfo(_project))));
            var cache = Stub<Cache2>.Create(
                ("SaveProjectAsync", a =>
                {
                    var info = (ProjectStorageInfo)a[0];
                    File.WriteAllText(info.LocalFileFullName, "project");
                    _saved.Add(info.ProjectStorageType + " " + (info.StorageFileRelativeToRootName ?? info.LocalFileFullName));
                    return Task.FromResult(new SaveResponse());
                }),
                ("SaveCurrentProjectAsync", _ => { _saved.Add("again"); return Task.FromResult(new SaveResponse()); }));
            var source = Stub<IInputStatus>.Create(("GetValidatedFile", _ => new TextFlag(_data, true)));
            return new ProjectSharingService2(null, connections, null,
                Stub<IFileDialogService>.Create(("RenameAsync", a => { _told.Add((string)a[0]); return Task.CompletedTask; })), state,
                Stub<IStyleWriter>.Create(("SetStyleSource", a => { _repointed.Add(((TextFlag)a[1]).GetText()); return null; })),
                null, cache, query, null,
                Stub<IDataProvider>.Create(("GetSources", _ => new[] { source })),
                Stub<AccountEvents>.Create(
                    ("PinProject", a => { _recent.Add("pin " + a[0]); return null; }),
                    ("RegisterProject", a => { _recent.Add("keep " + a[0]); return null; }),
                    ("UnregisterProject", a => { _recent.Add("drop " + a[0]); return null; })));
        }

        [Fact]
        public async Task ALocalProjectMovesWithItsDataIntoTheTeamDropbox()
        {
            var service = Service();
            var menu = new MoveToDropboxButtonsViewModel(new AppState(), service, service);

            Assert.True(menu.IsMoveToTeamDropboxButtonVisible);
            Assert.False(menu.IsMoveToPersonalDropboxButtonVisible);
            Assert.Contains("Survey Co", menu.MoveToTeamDropboxButtonHeader);
            await ((DropboxProjectFeatureService)service).SyncAsync();

            var moved = Path.Combine(_dropbox, "Team", "Site");
            var relative = _storage.GetStorageInfo(Path.Combine(moved, "Site.vs")).StorageFileRelativeToRootName;
            Assert.Equal(new[] { "DropboxTeam " + relative, "again" }, _saved);
            Assert.Equal("tif", File.ReadAllText(Path.Combine(moved, "ground.tif")));
            Assert.Equal(new[] { Path.Combine(moved, "ground.tif") }, _repointed);
            Assert.False(File.Exists(_project));
            Assert.Equal(new[] { "pin " + relative, "drop " + _project }, _recent);
        }

        [Fact]
        public async Task DataThatCannotBeCopiedLeavesTheProjectWhereItWas()
        {
            var service = Service();
            File.Delete(_data);

            await ((DropboxProjectFeatureService)service).SyncAsync();

            // The user is told; the project is saved back at its own place, still there and still listed.
            Assert.Single(_told);
            Assert.Equal("Local " + _project, _saved[^1]);
            Assert.True(File.Exists(_project));
            Assert.Empty(_repointed);
            Assert.Equal("keep " + _project, _recent[^1]);
            Assert.DoesNotContain(_recent, entry => entry.StartsWith("drop"));
        }
    }
}
