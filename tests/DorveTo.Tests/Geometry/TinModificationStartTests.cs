using System.Collections.Generic;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Surface;
using DorveTo.Tests.ModelB;
using Xunit;

namespace DorveTo.Tests.Geometry
{
    /// <summary>
    /// Job 29 (TIN terrain modification): TerrainModificationJob makes one Replace modifier of the
    /// current terrain state from each surface's TIN, under the surface's name; with no surface
    /// the user is told and nothing is made.
    /// </summary>
    public class TinModificationStartTests
    {
        [Fact]
        public async Task EachSurfaceReplacesTheTerrainOfTheCurrentStateAndNoneIsReported()
        {
            var made = new List<(string Name, int State, Surface2 Tin, TinTerrainModifierType Kind)>();
            var told = new List<string>();
            var surfaces = new List<IMarkerStyle>();
            IAsyncStarter start = new TerrainModificationJob(Stub<IListSelection>.Create(), Stub<IProjectItemNamer>.Create(),
                Stub<IAsyncNameChecker>.Create(("RenameAsync", a => { told.Add((string)a[0]); return Task.CompletedTask; })),
                Stub<IObservableList>.Create(),
                Stub<IItemFactory>.Create(("CreateTerrainModifier", a => { made.Add(((string)a[0], (int)a[3], (Surface2)a[5], (TinTerrainModifierType)a[7])); return null; })),
                Stub<IDataProvider>.Create(("GetLines", _ => surfaces)), Stub<IStatisticsProvider>.Create(),
                Stub<IEventStreamProvider>.Create(("GetIndex", _ => 2)));

            await start.StartAsync();
            Assert.Single(told);
            Assert.Empty(made);

            var pad = Stub<Surface2>.Create();
            surfaces.Add(Stub<IMarkerStyle>.Create(("GetName", _ => "Pad"), ("get_Tin", _ => pad)));
            await start.StartAsync();
            Assert.Equal(("Pad", 2, pad, TinTerrainModifierType.Replace), Assert.Single(made));
            Assert.Single(told);
        }
    }
}
