using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorveTo.Vs.WPF.ViewModel.ProjectContent;
using Xunit;

namespace DorveTo.Tests.ModelB
{
    /// <summary>
    /// Project content (job 10, ProjectContentPresenter): hiding items and renaming one reach the
    /// items through the style writer, in one deferred change.
    /// </summary>
    public class ProjectContentTests
    {
        [Fact]
        public async Task ItemsAreHiddenAndOneIsRenamed()
        {
            var line = Stub<IStyledItem>.Create();
            var other = Stub<IPropertyProvider>.Create();
            var items = new Dictionary<int, IPropertyProvider> { [1] = line, [2] = other };
            var written = new List<(IPropertyProvider Item, string Member, object Value)>();
            var writer = Stub<IStyleWriter>.Create(
                ("SetItemChecked", args => { written.Add(((IPropertyProvider)args[0], "checked", args[1])); return null; }),
                ("SetItemLabel", args => { written.Add(((IPropertyProvider)args[0], "label", args[1])); return null; }));
            var ids = Stub<IIdConverter>.Create(
                ("FromIds", args => ((IEnumerable<int>)args[0]).Select(id => items[id]).ToList()),
                ("FromId", args => items[(int)args[0]]));
            IBatchOperations content = new ProjectContentPresenter(Stub<ICurrentValueSource>.Create(), null, null, Stub<IObservableList>.Create(),
                Stub<IProjectStorageState>.Create(), writer, ids, null, Stub<IItemCollection3>.Create(), Stub<EventSourceHub>.Create(), null,
                Stub<IEventStreamProvider>.Create());

            await content.SetItemsVisible(new[] { 1, 2 }, false);
            await content.InsertItem(1, "North wall", null);

            // Only items that can be shown or hidden are hidden.
            Assert.Equal(new (IPropertyProvider, string, object)[] { (line, "checked", false), (line, "label", "North wall") }, written);
        }

        [Fact]
        public void LayerWithVisibleItemsAndOneWithoutToggleIsVisible()
        {
            var layer = new ProjectLayerViewModel(1, "Walls", true, true, false);
            layer.ProjectItems.Add(new ProjectItemViewModel(1, "Wall", 1, false, true, null, false, null));
            layer.ProjectItems.Add(new ProjectItemViewModel(2, "Note", null, false, null, null, false, null));

            Assert.True(layer.LayerVisibility);
        }
    }
}
