using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Material;
using DorveTo.Core.Common.Toolkit.Color;
using Xunit;

namespace DorveTo.Tests.ModelB
{
    /// <summary>
    /// Materials (job 38): the material list adds a material to the project's catalog and lists the
    /// materials by name; a blank name or one in use (in any case) is refused; a removed material
    /// leaves the list.
    /// </summary>
    public class MaterialsTests
    {
        [Fact]
        public async Task MaterialsAreAddedListedByNameRefusedTwiceAndRemoved()
        {
            var history = new ChangeTracker(Stub<IOrderResolver>.Create());
            var units = new UnitSetTracker(Stub<IDocumentModel>.Create());
            IMaterialStore store = new MaterialListViewModel(units, units, new MaterialCatalog(history, Stub<IFlushable>.Create()),
                history, Stub<IStyleWriter>.Create(), Stub<IItemCollection3>.Create(), Stub<IDataProvider>.Create());
            IReadOnlyList<KeyValuePair<int, Material>> listed = null;
            ((IStyleStreams)store).MaterialsStream().Subscribe(list => listed = list);

            Assert.True(await store.SaveMaterial(new Material("Sand", true, 1.6, true, 12, Colors.Yellow)));
            Assert.True(await store.SaveMaterial(new Material("Gravel", true, 1.8, false, 0, Colors.Gray)));
            Assert.False(await store.SaveMaterial(new Material("SAND", false, 0, false, 0, Colors.Red)));
            Assert.False(await store.SaveMaterial(new Material(" ", false, 0, false, 0, Colors.Red)));
            Assert.Equal(new[] { "Gravel", "Sand" }, listed.Select(material => material.Value.Name));
            Assert.Equal(1.6, listed[1].Value.Density);

            await store.RemoveMaterial(listed[1].Key);
            Assert.Equal(new[] { "Gravel" }, listed.Select(material => material.Value.Name));
        }

        [Fact]
        public async Task AListThatSubscribesAfterAnAddStillSeesTheMaterials()
        {
            var history = new ChangeTracker(Stub<IOrderResolver>.Create());
            var units = new UnitSetTracker(Stub<IDocumentModel>.Create());
            IMaterialStore store = new MaterialListViewModel(units, units, new MaterialCatalog(history, Stub<IFlushable>.Create()),
                history, Stub<IStyleWriter>.Create(), Stub<IItemCollection3>.Create(), Stub<IDataProvider>.Create());
            Assert.True(await store.SaveMaterial(new Material("Sand", true, 1.6, true, 12, Colors.Yellow)));

            IReadOnlyList<KeyValuePair<int, Material>> listed = null;
            ((IStyleStreams)store).MaterialsStream().Subscribe(list => listed = list);

            Assert.NotNull(listed);
            Assert.Equal(new[] { "Sand" }, listed.Select(material => material.Value.Name));
        }
    }
}
