using System.Collections.Generic;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.MessageBox;
using Xunit;

namespace DorveTo.Tests.ModelB
{
    /// <summary>
    /// Layers (job 9): the layer commands of LayerItemManager on the project's layer list
    /// (LayerNameRegistry), as the program joins them.
    /// </summary>
    public class LayerTests
    {
        private readonly LayerNameRegistry _registry = new LayerNameRegistry(null, Stub<IFlushable>.Create(), Stub<IUndoManager>.Create(), null, null);

        private IListSelection Layers => _registry;

        public LayerTests()
        {
            // A project's layer list holds its "no layer" entry, the current layer once the
            // current one is deleted.
            Layers.GetFocusIndex();
        }

        [Fact]
        public async Task LayerIsAddedRenamedAndDeleted()
        {
            var commands = Commands(itemsOnLayer: false, MessageBoxResult.Ok);

            Assert.True(await commands.ValidateName("  Trees "));
            var trees = Layers.FindIndex("Trees").Value;
            Assert.False(await commands.ValidateName("   "));

            await commands.TryRenameItem(trees, "Bushes");
            Assert.Equal("Bushes", Layers.GetNameAt(trees));

            await commands.DeleteItemAsync(trees);
            Assert.DoesNotContain(trees, Layers.GetSelectedIndices());
        }

        [Fact]
        public async Task ASecondLayerOfTheSameNameGetsANumber()
        {
            var commands = Commands(itemsOnLayer: false, MessageBoxResult.Ok);

            await commands.ValidateName("Road");
            await commands.ValidateName("ROAD");

            Assert.NotNull(Layers.FindIndex("ROAD1"));
        }

        [Fact]
        public async Task LayerWithItemsStaysWhenTheUserCancelsAndTheNoLayerEntryIsNeverDeleted()
        {
            var commands = Commands(itemsOnLayer: true, MessageBoxResult.Cancel);
            await commands.ValidateName("Trees");
            var trees = Layers.FindIndex("Trees").Value;
            var noLayer = Layers.GetFocusIndex();

            await commands.DeleteItemAsync(trees);
            await commands.DeleteItemAsync(noLayer);

            Assert.Contains(trees, Layers.GetSelectedIndices());
            Assert.Contains(noLayer, Layers.GetSelectedIndices());
        }

        private IOptionCatalog Commands(bool itemsOnLayer, MessageBoxResult answer)
        {
            var items = itemsOnLayer ? new[] { Stub<IPropertyProvider>.Create() } : new IPropertyProvider[0];
            var data = Stub<IDataProvider>.Create(
                ("GetEntityRange", args => items),
                ("GetEntityAt", args => items));
            var groups = Stub<IEventStreamProvider>.Create(
                ("GetItems", args => new List<int> { 7 }),
                ("GetNameAt", args => "Survey A"));
            var dialogs = Stub<IFileDialogService>.Create(("ShowMessageBoxAsync", args => Task.FromResult(answer)));

            return new LayerItemManager(Stub<IDrawingStateSource>.Create(), _registry, dialogs, Stub<IObservableList>.Create(), Stub<IStyleWriter>.Create(),
                Stub<IEntityVisitor>.Create(), Stub<IItemCollection3>.Create(), data, groups);
        }
    }
}
