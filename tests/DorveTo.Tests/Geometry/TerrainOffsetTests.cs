using System;
using System.Collections.Generic;
using DorveTo.Core.Common.Domain.Surface;
using DorveTo.Tests.ModelB;
using Xunit;

namespace DorveTo.Tests.Geometry
{
    /// <summary>
    /// Job 30 (offset terrain): TerrainModifierSync makes one offset modifier per boundary with the
    /// offset in metres; the terrain state takes it as a SurfaceOffsetModifier above the terrain's
    /// TIN (GeometryVisitor's layers, the first being the topmost), so the ground inside the
    /// boundary is raised by the offset and the ground outside keeps its height.
    /// </summary>
    public class TerrainOffsetTests
    {
        [Fact]
        public void OffsettingTheTerrainByTwoRaisesTheGroundInsideTheBoundaryByTwo()
        {
            var boundary = Stub<IStrokeStyleProvider>.Create(("GetStrokeStyle", _ => new ItemSequence(new[]
            {
                new Vector32(2d, 2d, 0d), new Vector32(6d, 2d, 0d), new Vector32(6d, 6d, 0d), new Vector32(2d, 6d, 0d),
            })));
            var made = new List<(ReadOnlyPointList Polygon, double Offset)>();
            IScaleAnimator job = new DorveTo.Lib.Rendering.DrawTasks.TerrainModifierSync(
                Stub<IUnitSettings2>.Create(("LengthToCore", args => args[0])),
                Stub<IListSelection>.Create(), null,
                Stub<IItemFactory>.Create(("CreateDocumentModel", args => { made.Add(((ReadOnlyPointList)args[5], (double)args[7])); return null; })),
                Stub<IDataProvider>.Create(("GetPoints2", _ => new[] { boundary })),
                Stub<IStatisticsProvider>.Create(), null, Stub<IEventStreamProvider>.Create(), Stub<IObservableList>.Create());

            job.OffsetTerrainAsync(2d).GetAwaiter().GetResult();
            job.OffsetTerrainAsync(0d).GetAwaiter().GetResult();

            var modifier = Assert.Single(made);
            Assert.Equal(2d, modifier.Offset);
            // As GeometryVisitor.ApplyLayout and ApplyStyle make the layers.
            Func<IEventSubscriber> offsetLayer = () => new SurfaceOffsetModifier(modifier.Polygon, (float)modifier.Offset);
            Func<IEventSubscriber> terrainLayer = () => new Point2D3(VolumeTests.Tin(1d, 1d), TinTerrainModifierType.Replace);

            IMeasurementSource terrain = new TiledSurfaceCache(0, new ItemEntry(0, 0.1d, 0d, default, default,
                () => new List<IEventSubscriber> { offsetLayer(), terrainLayer() }));
            Assert.Equal(3d, terrain.ComputeValue(new Point2D(4d, 4d)), 6);
            Assert.Equal(1d, terrain.ComputeValue(new Point2D(8d, 8d)), 6);
        }
    }
}
