using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Material;
using DorveTo.Core.Common.Toolkit.Color;
using Xunit;

namespace DorveTo.Tests.ModelB
{
    /// <summary>
    /// Materials (job 38): the material list (MaterialListViewModel) on the project's materials
    /// (MaterialCatalog), as the program joins them; with no unit sets the values pass unconverted.
    /// </summary>
    public class MaterialsTests
    {
        [Fact]
        public async Task MaterialIsAddedOnceByNameAndRemoved()
        {
            var catalog = new MaterialCatalog(Stub<IUndoManager>.Create(), Stub<IFlushable>.Create());
            var list = new MaterialListViewModel(Stub<IUnitSettings2>.Create(), Stub<IMeasurementSystemSource>.Create(), catalog,
                Stub<IObservableList>.Create(), Stub<IStyleWriter>.Create(), Stub<IItemCollection3>.Create(), Stub<IDataProvider>.Create());
            IReadOnlyList<KeyValuePair<int, Material>> listed = null;
            ((IStyleStreams)list).MaterialsStream().Subscribe(materials => listed = materials);
            IMaterialStore store = list;

            Assert.True(await store.SaveMaterial(new Material("Gravel", true, 1.8, true, 12, Colors.White)));
            Assert.False(await store.SaveMaterial(new Material("GRAVEL", false, 2, false, 0, Colors.White)));
            Assert.False(await store.SaveMaterial(new Material("  ", false, 2, false, 0, Colors.White)));

            var gravel = Assert.Single(listed);
            Assert.Equal(("Gravel", 1.8, 12d), (gravel.Value.Name, gravel.Value.Density, gravel.Value.Price));

            await store.RemoveMaterial(gravel.Key);
            Assert.Empty(listed);
        }
    }
}
