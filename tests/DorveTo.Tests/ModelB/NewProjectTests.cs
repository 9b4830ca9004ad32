using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Material;
using DorveTo.Core.Common.Domain.Project;
using DorveTo.Core.Common.Domain.Storage;
using DorveTo.Core.Common.Toolkit.Color;
using Xunit;

namespace DorveTo.Tests.ModelB
{
    /// <summary>
    /// New project (job 1): ProjectSharingService2 makes a folder of the project's name, saves the
    /// project there on the chosen template and makes that template the selected one; a save that
    /// warns leaves the selection as it was, and a project that will not close stops it all.
    /// (The save itself runs through the project file's cipher, whose key is hidden: it is handed in.)
    /// </summary>
    public sealed class NewProjectTests : IDisposable
    {
        private readonly string _folder = Directory.CreateTempSubdirectory().FullName;
        private readonly IItemRepository _templates = new TemplateStore(new SettingsInMemory());
        private readonly List<(ProjectStorageInfo Info, SurveyProfile Template)> _saved = new List<(ProjectStorageInfo, SurveyProfile)>();
        private SurveyProfile _selected;
        private bool _closeCancelled;
        private Func<SaveResponse> _save = () => new SaveResponse();

        public void Dispose() => Directory.Delete(_folder, true);

        private IProjectOperations Service()
        {
            _templates.SelectedItemStream().Subscribe(template => _selected = template);
            var connections = Stub<IDropboxConnectionService>.Create();
            return new ProjectSharingService2(Stub<IDropboxService3>.Create(), connections, null, null, Stub<IProjectStorageState>.Create(), null,
                Stub<IProjectOperationsService>.Create(("SaveProjectAsync", a => { _saved.Add(((ProjectStorageInfo)a[0], (SurveyProfile)a[2])); return Task.FromResult(_save()); })),
                Stub<Cache2>.Create(("CanCloseAsync", _ => Task.FromResult(_closeCancelled))),
                new ProjectStorageResolver(connections), _templates, null, null);
        }

        private SurveyProfile Template(string name) =>
            _templates.CreateItem(name, new[] { "Layer 1" }, Colors.White, "EUR", false, new List<Material>());

        [Fact]
        public async Task TheProjectIsSavedInAFolderOfItsNameOnTheChosenTemplate()
        {
            var quarry = Template("Quarry");
            Template("Road");
            var service = Service();

            var (info, response) = await service.OpenStorageProject(" Site_VS_VS ", _folder, quarry.GetId());

            var file = Path.Combine(_folder, "Site", "Site_VS");
            Assert.False(response.HasWarnings() || response.HasErrors());
            Assert.Equal((file, ProjectStorageType.Local), (info.LocalFileFullName, info.ProjectStorageType));
            var saved = Assert.Single(_saved);
            Assert.Equal((file, quarry.GetId()), (saved.Info.LocalFileFullName, saved.Template.GetId()));
            Assert.Equal(quarry.GetId(), _selected.GetId());
        }

        [Fact]
        public async Task TheNewProjectFilePassesTheStorageCheckOfTheStoreThatSavesIt()
        {
            typeof(AppPaths).GetField("entryAssembly", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, typeof(AppPaths).Assembly);
            var connections = Stub<IDropboxConnectionService>.Create();
            var storage = new ProjectStorageResolver(connections);
            var cache = Stub<Cache2>.Create(("SaveProjectWithValidation", a => { _saved.Add(((ProjectStorageInfo)a[0], null)); return new SaveResponse(); }));
            var store = new TerrainProjectStore(null, null, null, Stub<IFileDialogService>.Create(), cache, Stub<IProjectStorageState>.Create(), null,
                Stub<ISettingsStore>.Create(), storage, null, null, null, null);
            IProjectOperations service = new ProjectSharingService2(Stub<IDropboxService3>.Create(), connections, null, null, Stub<IProjectStorageState>.Create(), null,
                store, cache, storage, _templates, null, null);

            var (_, response) = await service.OpenStorageProject("Site", _folder, Template("Quarry").GetId());

            Assert.False(response.HasWarnings() || response.HasErrors());
            Assert.Equal(Path.Combine(_folder, "Site", "Site_VS"), Assert.Single(_saved).Info.LocalFileFullName);
        }

        [Fact]
        public async Task ASaveThatWarnsOrAProjectThatStaysOpenMakesNoProject()
        {
            var quarry = Template("Quarry");
            var road = Template("Road");
            var service = Service();
            _save = () => { var warned = new SaveResponse(); warned.ValidationResult.AddWarning("full", "Disk full"); return warned; };

            var (info, response) = await service.OpenStorageProject("Site", _folder, quarry.GetId());
            Assert.Null(info);
            Assert.True(response.HasWarnings());
            Assert.Equal(road.GetId(), _selected.GetId());

            _closeCancelled = true;
            (info, response) = await service.OpenStorageProject("Pit", _folder, quarry.GetId());
            Assert.Null(info);
            Assert.True(response.HasWarnings());
            Assert.Single(_saved);
            Assert.False(Directory.Exists(Path.Combine(_folder, "Pit")));
        }
    }
}
