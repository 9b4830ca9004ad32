using System;
using System.Collections.Generic;
using DorveTo.Tests.ModelB;
using DorveTo.Tests.Views;
using Xunit;

namespace DorveTo.Tests.Geometry
{
    /// <summary>
    /// Job 34 (distance/height/slope): a measuring mode takes each picked point, and the finished
    /// line becomes a measurement of the mode's kind through the item factory and the item
    /// collection. Height and slope end at the second point; distance runs until the drawing ends.
    /// </summary>
    public class MeasuringTests
    {
        private readonly List<(ItemList Line, MeasurementKind Kind)> _made = new List<(ItemList, MeasurementKind)>();
        private readonly MapToolHarness _map = new MapToolHarness();

        private MeasurementToolBase Make(Type mode)
        {
            var factory = Stub<IItemFactory>.Create(("CreateSlopeLabel", a =>
            {
                _made.Add(((ItemList)a[5], (MeasurementKind)a[10]));
                return Stub<AccountEvent>.Create();
            }));
            var labels = Stub<ILabelBuilder>.Create(("BuildSlopeDrawables", _ => new List<IFlagProvider2>()));

            return (MeasurementToolBase)Activator.CreateInstance(mode, _map.Locator, Stub<IUnitSettings2>.Create(), Stub<DrawingStyle>.Create(),
                Stub<IObjectSource>.Create(("GetPayload", _ => new object())), Stub<IListSelection>.Create(), Stub<IProjectItemNamer>.Create(),
                factory, labels, Stub<IDirtyState>.Create(), Stub<IEventStreamProvider>.Create());
        }

        private void Pick(MeasurementToolBase tool, double x, double y, double z) => _map.Pick(tool, x, y, z);

        [Fact]
        public void AHeightIsMeasuredBetweenTheFirstTwoDistinctPoints()
        {
            var tool = Make(typeof(HeightMeasuringMode));

            Pick(tool, 0, 0, 1);
            Pick(tool, 0, 0, 1);
            Assert.Empty(_made);
            Pick(tool, 3, 4, 5);

            var made = Assert.Single(_made);
            Assert.Equal(MeasurementKind.Height, made.Kind);
            Assert.Equal(new[] { new Vector32(0, 0, 1), new Vector32(3, 4, 5) }, made.Line);
            Assert.Single(_map.Added);
        }

        [Fact]
        public void ADistanceTakesEveryPointUntilTheDrawingEnds()
        {
            var tool = Make(typeof(DistanceMeasuringMode));

            Pick(tool, 0, 0, 0);
            Pick(tool, 3, 4, 0);
            Pick(tool, 3, 8, 0);
            Assert.Empty(_made);
            MapToolHarness.Call(tool, "OnExitDrawingMode");

            var made = Assert.Single(_made);
            Assert.Equal(MeasurementKind.Distance, made.Kind);
            Assert.Equal(new[] { new Vector32(0, 0, 0), new Vector32(3, 4, 0), new Vector32(3, 8, 0) }, made.Line);
        }
    }
}
