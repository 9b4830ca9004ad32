using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Property;
using DorveTo.Core.Common.Domain.Surface;
using DorveTo.Tests.ModelB;
using Xunit;

namespace DorveTo.Tests.Geometry
{
    /// <summary>
    /// Job 35 (volumes/stockpiles): ModeOptionsViewModel.CalculateAll measures each stockpile over
    /// its outline against its reference, through the program's terrain states (StepResult), their
    /// difference (TerrainSurfaceFactory) and the volume sums (TileStatsCalculator). A record holds
    /// fill in X and cut in Y; a stockpile's volume is its cut, the ground above the reference.
    /// </summary>
    public class VolumeTests
    {
        internal static readonly ReadOnlyPointList Square = new ReadOnlyPointList(new[]
        {
            new Point2D(0d, 0d), new Point2D(10d, 0d), new Point2D(10d, 10d), new Point2D(0d, 10d),
        });

        /// <summary>A TIN over the 10 x 10 square at height z, with an inner point at its centre.</summary>
        internal static Surface2 Tin(double z, double centre) => ContourBuilder.BuildShape(new List<Vector32>
        {
            new Vector32(0d, 0d, z), new Vector32(10d, 0d, z), new Vector32(10d, 10d, z), new Vector32(0d, 10d, z),
            new Vector32(5d, 5d, centre),
        });

        /// <summary>Terrain states 0 (current) and 1, each a TIN, as LayerStyleCoordinator sets them.</summary>
        internal static StepResult States(Surface2 current, Surface2 other)
        {
            var steps = new StepResult();
            var document = new SurveyGridController(null, null);
            foreach (var (index, tin) in new[] { (0, current), (1, other) })
            {
                ((ISelectionEditor)steps).AddItem(new ItemEntry(index, document.ToleranceMeters(), document.ElevationFloor(),
                    default, default, () => new List<IEventSubscriber> { new Point2D3(tin, TinTerrainModifierType.Replace) }));
            }
            return steps;
        }

        /// <summary>
        /// The volume and cut/fill runs of ModeOptionsViewModel over one item, on the program's
        /// sources; the item's records go to styleWriter, new points to itemFactory.
        /// </summary>
        internal static IJobScheduler Scheduler(StepResult steps, IPropertyProvider item, IStyleWriter styleWriter, IItemFactory itemFactory)
        {
            var document = new SurveyGridController(null, null);
            IItemResolver2 resolver = new TerrainSurfaceFactory(document, steps);
            return new ModeOptionsViewModel(
                Stub<ICurrentValueSource>.Create(("GetCurrent", _ => LogCategory2.CurrentPositionOrCenterline)),
                null,
                Stub<IInputModeGuard>.Create(("CanEnterMode", _ => Task.FromResult(true))),
                Stub<IListSelection>.Create(), steps, null, Stub<IObservableList>.Create(),
                Stub<IProgressDialogService>.Create(("LoadAdditionalContent", _ => Task.FromResult(Stub<IProgressReporter>.Create(
                    ("OnStartAsync", __ => (Func<double, Task>)(p => Task.CompletedTask)))))),
                itemFactory, styleWriter,
                Stub<IItemCollection3>.Create(("GetBaseItems", _ => (IReadOnlyCollection<IPropertyProvider>)new[] { item })),
                null, null, Stub<DefaultStyles>.Create(), Stub<IEventStreamProvider>.Create(),
                new TileStatsCalculator(resolver, document), resolver);
        }

        private static List<MeasurementRecord2> CalculateAll(StepResult steps, Surface2 referenceTin, int? referenceState, params MeasurementRecord2[] history)
        {
            var stockpile = new LayerNode(
                new ItemProperty<IList<MeasurementRecord2>>(PropertyType.VolumeHistory, new List<MeasurementRecord2>(history)),
                new ItemProperty<ReadOnlyPointList>(PropertyType.ClipPolygon, Square),
                new ItemProperty<Surface2>(PropertyType.ReferenceTin, referenceTin),
                new ItemProperty<int?>(PropertyType.ReferenceStateId, referenceState));
            var written = new List<MeasurementRecord2>();
            var writer = Stub<IStyleWriter>.Create(("SetLayerSource", args => { written.Add((MeasurementRecord2)args[1]); return null; }));

            Scheduler(steps, stockpile, writer, null).CalculateAll().GetAwaiter().GetResult();
            return written;
        }

        [Fact]
        public void ABoxTwoHighOnATenByTenBaseHoldsTwoHundred()
        {
            var record = Assert.Single(CalculateAll(States(Tin(2d, 2d), Tin(0d, 0d)), null, 1));

            Assert.Equal(200d, record.GetY(), 6);
            Assert.Equal(0d, record.GetX());
            Assert.Equal((0, 1), (record.GetFirstIndex(), record.GetSecondIndex()));
        }

        [Fact]
        public void APyramidAgainstAReferenceSurfaceHoldsAThirdOfBaseTimesHeight()
        {
            // Apex 3 m above the centre of a 10 x 10 base: 100 * 3 / 3.
            var record = Assert.Single(CalculateAll(States(Tin(0d, 3d), Tin(0d, 0d)), Tin(0d, 0d), null));

            Assert.Equal(100d, record.GetY(), 0);
        }

        [Fact]
        public void OnlyStockpilesWithAReferenceAndNoCleanRecordAreMeasuredAgain()
        {
            var states = States(Tin(2d, 2d), Tin(0d, 0d));
            Assert.Empty(CalculateAll(states, null, null));

            var clean = new MeasurementRecord2(0, 1, 0d, 5d, 0d, 0d, 0d, 0d, false, Guid.NewGuid());
            Assert.Empty(CalculateAll(states, null, 1, clean));

            // A dirty record is measured again under its own key.
            var dirty = new MeasurementRecord2(0, 1, 0d, 5d, 0d, 0d, 0d, 0d, true, Guid.NewGuid());
            var record = Assert.Single(CalculateAll(states, null, 1, dirty));
            Assert.Equal(dirty.GetKey(), record.GetKey());
            Assert.Equal(200d, record.GetY(), 6);
        }

        [Fact]
        public void AnEmptyBoundaryIsRefusedBeforeAStockpileIsMade()
        {
            // ItemFactory makes a stockpile only over a boundary its validator takes: one with no
            // extent is refused (measuring it would fail on its area).
            var document = new SurveyGridController(null, null);
            IImportValidator validator = new ImportValidator(document, document, null, null);

            Assert.False(validator.CanImportPoints(new ReadOnlyPointList(new Point2D[0])));
            Assert.False(validator.CanImportPoints(null));
            Assert.True(validator.CanImportPoints(Square));
        }
    }
}
