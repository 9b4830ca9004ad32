using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorveTo.Tests.ModelB;
using Xunit;

namespace DorveTo.Tests.Geometry
{
    /// <summary>
    /// Terrain states (job 8): TerrainStatePresenter adds, renames, switches and deletes states and
    /// lists them by name; a name in use is refused with a message; deleting the active state makes
    /// another active; the last state stays. The project's state list (GroupLayerRegistry) is still
    /// out of the build, so a list of names in memory stands in for it.
    /// </summary>
    public class TerrainStatesTests
    {
        [Fact]
        public async Task StatesAreAddedRenamedSwitchedAndDeletedButNeverTheLast()
        {
            var told = new List<string>();
            var names = new Dictionary<int, string> { [1] = "Survey 1" };
            var active = 1;
            var added = new System.Reactive.Subjects.Subject<Tuple<int, string>>();
            IEventStreamProvider list = Stub<IEventStreamProvider>.Create(
                ("NameChanges", _ => added),
                ("GetItemSet", _ => names.Keys.ToList()), ("GetItems", _ => names.Keys.ToList()),
                ("GetNameAt", a => names[(int)a[0]]), ("HasName", a => names.ContainsValue((string)a[0])),
                ("Add", a => { var id = names.Keys.Max() + 1; names[id] = (string)a[0]; added.OnNext(Tuple.Create(id, names[id])); return id; }),
                ("SetNameAt", a => { names[(int)a[0]] = (string)a[1]; added.OnNext(null); return null; }),
                ("RemoveAt", a => { names.Remove((int)a[0]); added.OnNext(null); return null; }),
                ("GetIndex", _ => active), ("SetIndex", a => { active = (int)a[0]; return null; }));
            var presenter = new TerrainStatePresenter(Stub<ICurrentValueSource>.Create(),
                Stub<IFileDialogService>.Create(("RenameAsync", a => { told.Add((string)a[0]); return Task.CompletedTask; })),
                Stub<IObservableList>.Create(), Stub<IProjectStorageState>.Create(), Stub<IStyleWriter>.Create(), Stub<IEntityVisitor>.Create(),
                Stub<ICollectionQuery>.Create(("GetItemsPage", _ => new IPropertyProvider[0])), list);
            IAccessService states = presenter;
            IReadOnlyList<KeyValuePair<int, string>> listed = null;
            ((ITerrainStateQueries)presenter).StateItems.Subscribe(list => listed = list);

            Assert.True(await states.CheckKey("Survey 2"));
            Assert.True(await states.CheckKey("Survey 10"));
            Assert.False(await states.CheckKey("Survey 2"));
            Assert.Contains("Survey 2", Assert.Single(told));
            Assert.Equal(new[] { "Survey 1", "Survey 2", "Survey 10" }, listed.Select(state => state.Value));

            var second = listed[1].Key;
            var tenth = listed[2].Key;
            Assert.True(await states.CheckAccess(second, "Before"));
            Assert.False(await states.CheckAccess(second, "Survey 10"));
            await states.SetTimeout(second);
            await states.DismissNotification(second);

            Assert.Equal(new[] { "Survey 1", "Survey 10" }, listed.Select(state => state.Value));
            Assert.NotEqual(second, active);
            await states.DismissNotification(1);
            await Assert.ThrowsAsync<ArgumentException>(() => states.DismissNotification(tenth));
            Assert.Equal(new[] { "Survey 10" }, listed.Select(state => state.Value));
        }
    }
}
