using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Material;
using DorveTo.Core.Common.Toolkit.Color;
using Xunit;

namespace DorveTo.Tests.ModelB
{
    /// <summary>
    /// Templates (job 5): saving the project as a template lists it; the catalog renames and deletes
    /// it; templates and the selected one are kept as settings and come back from them.
    /// </summary>
    public class TemplateTests
    {
        [Fact]
        public void SavedTemplateIsListedAndRenamedAndDeleted()
        {
            var settings = new SettingsInMemory();
            IItemRepository store = new TemplateStore(settings);
            IProjectService catalog = new TemplateCatalog(null, store);
            IReadOnlyList<Tuple<Guid, string>> names = null;
            catalog.ProjectNamesStream().Subscribe(list => names = list);

            var template = store.CreateItem("Site", new[] { "Layer 1" }, Colors.White, "EUR", true, new List<Material> { new Material("Sand", true, 1.6, false, 0, Colors.Yellow) });

            Assert.Equal(new[] { Guid.Empty, template.GetId() }, names.Select(name => name.Item1));
            Assert.Equal("Site", names[1].Item2);
            Assert.Equal(new[] { "Layer 1" }, store.GetItem(template.GetId()).Layers);

            catalog.RenameProject(template.GetId(), "Quarry").Wait();
            Assert.Equal("Quarry", names[1].Item2);

            catalog.SetProjectFlag(template.GetId(), false).Wait();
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
