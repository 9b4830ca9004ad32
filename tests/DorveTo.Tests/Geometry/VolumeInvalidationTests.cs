using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using DorveTo.Tests.ModelB;
using Xunit;

namespace DorveTo.Tests.Geometry
{
    /// <summary>
    /// Job 35 (volumes): when the terrain of a state changes in an area, DrawingEventRouter marks
    /// for recalculation the clean volumes of the features over that area that measure against
    /// that state, and leaves the others.
    /// </summary>
    public class VolumeInvalidationTests
    {
        [Fact]
        public void ATerrainChangeMarksTheOverlappingVolumesOfThatStateForRecalculation()
        {
            var againstTwo = new MeasurementRecord2(1, 2, 0d, 0d, 0d, 0d, 0d, 0d, false, Guid.NewGuid());
            var againstThree = new MeasurementRecord2(1, 3, 0d, 0d, 0d, 0d, 0d, 0d, false, Guid.NewGuid());
            var alreadyDirty = new MeasurementRecord2(2, 3, 0d, 0d, 0d, 0d, 0d, 0d, true, Guid.NewGuid());
            var near = Feature(0d, againstTwo, againstThree, alreadyDirty);
            var far = Feature(500d, new MeasurementRecord2(2, 1, 0d, 0d, 0d, 0d, 0d, 0d, false, Guid.NewGuid()));
            var marked = new List<(HighlightFeature, Guid)>();
            var changes = new Subject<Tuple<Rectangle2, int>>();

            new DrawingEventRouter(Stub<IMaterialNotifier>.Create(), Stub<IUndoManager>.Create(),
                Stub<IItemCountStream>.Create(("ItemChanges", _ => changes)),
                Stub<IStyleWriter>.Create(("SetParentLayerId", a => { marked.Add(((HighlightFeature)a[0], (Guid)a[1])); return null; })),
                Stub<IMapLayerUpdater>.Create(), Stub<IReadinessCheck>.Create(),
                Stub<ICollectionQuery>.Create(("GetAllItems", _ => new List<IPropertyProvider> { near, far })),
                Stub<IIndexedSource>.Create(("GetCount", _ => 4)));

            changes.OnNext(Tuple.Create(new Rectangle2(5d, 5d, 6d, 6d), 2));

            var (feature, key) = Assert.Single(marked);
            Assert.Same(near, feature);
            Assert.Equal(againstTwo.GetKey(), key);
        }

        private static HighlightFeature Feature(double at, params MeasurementRecord2[] records)
        {
            var outline = GeometryExtensions5.BuildPolygon(new[] { new Point2D(at, at), new Point2D(at + 10d, at), new Point2D(at + 10d, at + 10d), new Point2D(at, at + 10d) });
            return Stub<HighlightFeature>.Create(("GetOutline", _ => outline), ("GetRecords", _ => (IReadOnlyList<MeasurementRecord2>)records));
        }
    }
}
