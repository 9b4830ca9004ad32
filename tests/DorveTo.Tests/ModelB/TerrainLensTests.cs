using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using Xunit;

namespace DorveTo.Tests.ModelB
{
    /// <summary>
    /// Terrain lenses (job 39): each lens the user switches on through TerrainLensViewModel2 comes
    /// back on its own stream from the lens settings (TerrainLensViewModel), as the lens tab
    /// listens to them; the contour interval typed in display units is kept in metres and shown in
    /// display units again.
    /// </summary>
    public class TerrainLensTests
    {
        [Fact]
        public async Task EachLensComesBackOnItsOwnStreamAndTheIntervalKeepsItsUnits()
        {
            var metric = new HorizontalCoordinateSystem("PROJCS[\"Ground Local based on a metric unit.\"]", MeasurementSystem.Metric, 99999,
                HorizontalCoordinateSystemType.Local, "Local Ground Metric", null, null, CoordinateSystemAxisX.Easting, CoordinateSystemAxisY.Northing);
            var units = new UnitSetTracker(Stub<IDocumentModel>.Create(("ForCoordinateSystemChanged", _ =>
                new System.Reactive.Subjects.BehaviorSubject<CompoundCoordinateSystem>(new CompoundCoordinateSystem(metric, null)))));
            ((IUnitSettable)units).SetUnitSet(MeasurementSystemFacade.GetDefaultUnitSet(MeasurementSystem.ImperialIntl));
            ITerrainLensSettings settings = new TerrainLensViewModel(Stub<IGraticuleStyle>.Create(),
                System.Reflection.DispatchProxy.Create<IItemListProvider, DorveTo.Tests.Geometry.TerrainLensRangeTests.Items>(), null,
                Stub<IPagedSource>.Create(), Stub<IDocumentModel>.Create(), Stub<IFlushable>.Create());
            var lens = new TerrainLensViewModel2(units, Stub<IStyleWriter>.Create(), settings, Stub<ICollectionQuery>.Create());
            ILensSettings user = lens;
            ITerrainLensChanges shown = lens;
            var on = new List<string>();
            void Follow(string name, IObservable<bool> changes) => changes.Subscribe(value => { if (value) on.Add(name); });
            Follow("height", shown.IsSelectedChanges());
            Follow("slope", shown.IsLockedChanges());
            Follow("direction", shown.IsHighlightedChanges());
            Follow("contour", shown.IsActiveChanges());
            Follow("transparent", shown.IsVisibleChanges());

            await user.SetShowContours(true);
            await user.SetShowOverlay(true);
            await user.SetShowShading(true);
            await user.SetShowSlope(true);
            await user.SetShowWater(true);
            Assert.Equal(new[] { "contour", "transparent", "height", "slope", "direction" }, on);

            double? stored = null, interval = null;
            settings.MinimumChanges().Subscribe(value => stored = value);
            shown.MinimumChanges().Subscribe(value => interval = value);
            await user.SetContourInterval(2);
            Assert.Equal(0.6096, stored.Value, 9);
            Assert.Equal(2, interval.Value, 9);
        }
    }
}
