using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorveTo.Tests.ModelB;
using Xunit;

namespace DorveTo.Tests.Geometry
{
    /// <summary>
    /// Terrain states (job 8) as the program joins them: TerrainStatePresenter on the project's
    /// state list (GroupLayerRegistry) adds, renames and switches states and lists them by name; a
    /// rename to a name in use is refused with a message.
    /// </summary>
    public class TerrainStatesTests
    {
        [Fact]
        public async Task StatesAreAddedRenamedAndSwitchedOnTheProjectsList()
        {
            var told = new List<string>();
            var history = new ChangeTracker(Stub<IOrderResolver>.Create());
            var registry = new GroupLayerRegistry(null, Stub<IDrawingFactory>.Create(), null, Stub<IObjectSource>.Create(), Stub<GraphicsLayer>.Create(),
                Stub<DrawingLayer>.Create(), Stub<IMaterialPalette>.Create(), Stub<IFlushable>.Create(), Stub<ITextFormatter>.Create(),
                Stub<IOrderResolver>.Create(), null, history);
            var presenter = new TerrainStatePresenter(Stub<ICurrentValueSource>.Create(),
                Stub<IFileDialogService>.Create(("RenameAsync", a => { told.Add((string)a[0]); return Task.CompletedTask; })),
                history, Stub<IProjectStorageState>.Create(), Stub<IStyleWriter>.Create(), Stub<IEntityVisitor>.Create(), registry, registry);
            IAccessService states = presenter;
            IReadOnlyList<KeyValuePair<int, string>> listed = null;
            ((ITerrainStateQueries)presenter).StateItems.Subscribe(list => listed = list);
            int? current = null;
            ((ITerrainStateQueries)presenter).CurrentStateId.Subscribe(id => current = id);

            Assert.True(await states.CheckKey("Survey 2"));
            Assert.True(await states.CheckKey("Survey 10"));
            Assert.Equal(new[] { "Survey 2", "Survey 10" }, listed.Select(state => state.Value));

            var second = listed[0].Key;
            Assert.True(await states.CheckAccess(second, "Before"));
            Assert.False(await states.CheckAccess(second, "Survey 10"));
            Assert.Contains("Survey 10", Assert.Single(told));
            Assert.Equal(new[] { "Before", "Survey 10" }, listed.Select(state => state.Value));

            await states.SetTimeout(second);
            Assert.Equal(second, current);
        }
    }
}
