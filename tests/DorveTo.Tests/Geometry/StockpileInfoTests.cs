using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Domain.Material;
using DorveTo.Core.Common.Domain.Property;
using DorveTo.Core.Common.Toolkit.Color;
using DorveTo.Core.Resources.L10N.Common;
using DorveTo.Core.WPF.ViewModel.ViewModel;
using DorveTo.Tests.ModelB;
using Xunit;

namespace DorveTo.Tests.Geometry
{
    /// <summary>
    /// Job 35: selecting a stockpile (SelectionStore) shows its volume and tonnage in the info box
    /// (SelectionService, ItemInfoVisitor, SelectionEvaluator, ItemInfoDisplayViewModel); a stale
    /// volume in the stockpile category offers the refresh that recalculates it.
    /// </summary>
    public class StockpileInfoTests
    {
        [Fact]
        public void ASelectedStockpileShowsItsVolumeAndTonnageAndOffersTheRefreshWhenStale()
        {
            IMaterialPalette materials = new MaterialCatalog(new ChangeTracker(Stub<IOrderResolver>.Create()), Stub<IFlushable>.Create());
            var gravel = materials.IndexOf(new Material("Gravel", true, 1.8, false, 0, Colors.Gray));
            // Terrain state 0 (current) against state 1: 30 m3 of fill (X) and 250 m3 of cut (Y), stale.
            var pile = new LayerNode(
                new ItemProperty<string>(PropertyType.Descriptor, "Pile A"), new ItemProperty<int?>(PropertyType.Number, 3),
                new ItemProperty<int>(PropertyType.LayerId, 0), new ItemProperty<int?>(PropertyType.StockpileMaterial, gravel),
                new ItemProperty<IList<MeasurementRecord2>>(PropertyType.VolumeHistory, new List<MeasurementRecord2>
                    { new MeasurementRecord2(0, 1, 30, 250, 0, 0, 0, 0, true, Guid.NewGuid()) }),
                new ItemProperty<ReadOnlyPointList>(PropertyType.ClipPolygon, VolumeTests.Square),
                new ItemProperty<Surface2>(PropertyType.ReferenceTin, null), new ItemProperty<int?>(PropertyType.ReferenceStateId, 1));
            IItemCollection3 selection = new SelectionStore(Stub<IDrawingStateSource>.Create(), Stub<IChangeApplier>.Create(), Stub<IObservableList>.Create());
            var evaluator = new SelectionEvaluator();
            var service = new SelectionService(selection, null, evaluator, Stub<IObservableList>.Create(), Stub<ICoordinateSystemService>.Create(),
                Stub<IEventStreamProvider>.Create(("GetIndex", _ => 0), ("GetNameAt", _ => "Base")), Stub<IListSelection>.Create(), materials, null,
                Stub<IUnitSettings2>.Create(("GetUnitSet", _ => MeasurementSystemFacade.GetDefaultUnitSet(MeasurementSystem.Metric))),
                Stub<IHorizontalSystemSource>.Create(), Stub<ICurrentValueSource>.Create(("GetCurrent", _ => LogCategory2.Stockpile)));
            var box = new ItemInfoDisplayViewModel(evaluator, service, null);

            selection.AddRange(new IPropertyProvider[] { pile });

            var volume = box.ItemInfoPairsForDisplay.Single(row => row.Header == StringResources.Volume);
            Assert.StartsWith("220", volume.Value);
            Assert.True(volume.IsDirty);
            Assert.StartsWith("396", box.ItemInfoPairsForDisplay.Single(row => row.Header == StringResources.Tonnage).Value);
            Assert.True(box.RefreshButtonIsVisible);

            selection.Clear();
            selection.AddRange(new IPropertyProvider[] { pile, Stub<IPropertyProvider>.Create() });
            Assert.Null(box.ItemInfoPairsForDisplay);
        }

        [Fact]
        public async Task TheRefreshRecalculatesTheVolumes()
        {
            // A box two high on the 10 x 10 base, against terrain state 1; its record is stale.
            var stale = new MeasurementRecord2(0, 1, 30, 250, 0, 0, 0, 0, true, Guid.NewGuid());
            var pile = new LayerNode(
                new ItemProperty<IList<MeasurementRecord2>>(PropertyType.VolumeHistory, new List<MeasurementRecord2> { stale }),
                new ItemProperty<ReadOnlyPointList>(PropertyType.ClipPolygon, VolumeTests.Square),
                new ItemProperty<Surface2>(PropertyType.ReferenceTin, null), new ItemProperty<int?>(PropertyType.ReferenceStateId, 1));
            var written = new TaskCompletionSource<MeasurementRecord2>(TaskCreationOptions.RunContinuationsAsynchronously);
            var writer = Stub<IStyleWriter>.Create(("SetLayerSource", args => { written.TrySetResult((MeasurementRecord2)args[1]); return null; }));
            var scheduler = VolumeTests.Scheduler(VolumeTests.States(VolumeTests.Tin(2d, 2d), VolumeTests.Tin(0d, 0d)), pile, writer, null);
            var box = new ItemInfoDisplayViewModel(new SelectionEvaluator(), null, scheduler);

            box.RefreshVolumeCommand.Execute(null);

            var record = await written.Task.WaitAsync(TimeSpan.FromSeconds(30));
            Assert.Equal(stale.GetKey(), record.GetKey());
            Assert.Equal(200d, record.GetY(), 6);
        }
    }
}
