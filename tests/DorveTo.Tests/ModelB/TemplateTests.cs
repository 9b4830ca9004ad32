using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Material;
using DorveTo.Core.Common.Toolkit.Color;
using DorveTo.Tests.Views;
using DorveTo.Vs.WPF.ViewModel.Backstage;
using Xunit;

namespace DorveTo.Tests.ModelB
{
    /// <summary>
    /// Templates (job 5): saving the project as a template lists it; the settings page's template
    /// items rename it and, once the user confirms, delete it through the catalog; templates and the
    /// selected one are kept as settings and come back from them.
    /// </summary>
    public class TemplateTests
    {
        [Fact]
        public void SavedTemplateIsListedAndRenamedAndDeleted()
        {
            var settings = new SettingsInMemory();
            IItemRepository store = new TemplateStore(settings);
            IProjectService catalog = new TemplateCatalog(Stub<IFileDialogService>.Create(("ConfirmOverwriteAsync", _ => Task.FromResult(true))), store);
            IReadOnlyList<Tuple<Guid, string>> names = null;
            catalog.ProjectNamesStream().Subscribe(list => names = list);
            var page = new SettingsViewModel(new AppState(), catalog, Stub<IValidationSession>.Create(), null, null);

            var template = store.CreateItem("Site", new[] { "Layer 1" }, Colors.White, "EUR", true, new List<Material> { new Material("Sand", true, 1.6, false, 0, Colors.Yellow) });

            Assert.Equal(new[] { Guid.Empty, template.GetId() }, names.Select(name => name.Item1));
            Assert.Equal("Site", names[1].Item2);
            Assert.Equal(new[] { "Layer 1" }, store.GetItem(template.GetId()).Layers);

            var item = page.ProjectTemplates[1];
            item.StartRenamingCommand.Execute(null);
            item.SuggestedProjectTemplateName = "Quarry";
            item.StopRenaming();
            Assert.Equal("Quarry", names[1].Item2);

            page.ProjectTemplates[1].EditDeleteCommand.Execute(null);
            Assert.Equal(new[] { Guid.Empty }, names.Select(name => name.Item1));
            Assert.Null(store.GetItem(template.GetId()));
        }

        [Fact]
        public void SecondTemplateOfTheSameNameGetsANumberAndBecomesTheSelectedOne()
        {
            var settings = new SettingsInMemory();
            IItemRepository store = new TemplateStore(settings);
            SurveyProfile selected = null;
            store.SelectedItemStream().Subscribe(template => selected = template);

            store.CreateItem("Site", new string[0], Colors.White, "EUR", true, new List<Material>());
            var second = store.CreateItem("site", new string[0], Colors.White, "EUR", true, new List<Material>());

            Assert.Equal("site 1", second.Name);
            Assert.Equal(second.GetId(), selected.GetId());
        }

        [Fact]
        public void TemplatesComeBackFromTheirSettings()
        {
            var settings = new SettingsInMemory();
            IItemRepository first = new TemplateStore(settings);
            var template = first.CreateItem("Site", new[] { "Layer 1" }, Colors.White, "EUR", true, new List<Material>());

            IItemRepository second = new TemplateStore(settings);
            SurveyProfile selected = null;
            second.SelectedItemStream().Subscribe(t => selected = t);

            Assert.Equal("Site", second.GetItem(template.GetId()).Name);
            Assert.Equal(template.GetId(), selected.GetId());
        }
    }
}
