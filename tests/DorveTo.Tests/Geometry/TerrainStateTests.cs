using System;
using System.Collections.Generic;
using System.Linq;
using DorveTo.Tests.ModelB;
using Xunit;

namespace DorveTo.Tests.Geometry
{
    /// <summary>
    /// Terrain states (job 8): TerrainStatePresenter adds a state under a new name only, and deleting
    /// the active state first makes a surviving one active.
    /// </summary>
    public class TerrainStateTests
    {
        [Fact]
        public void ADuplicateNameIsRefusedAndDeletingTheActiveStateActivatesAnother()
        {
            var names = new SortedDictionary<int, string> { [1] = "Original" };
            int active = 1;
            var messages = new List<string>();
            var store = Stub<IEventStreamProvider>.Create(
                ("HasName", a => names.ContainsValue((string)a[0])),
                ("Add", a => { int id = names.Keys.Max() + 1; names[id] = (string)a[0]; return id; }),
                ("GetNameAt", a => names[(int)a[0]]),
                ("GetItemSet", a => (IReadOnlyCollection<int>)names.Keys.ToList()),
                ("GetItems", a => (IList<int>)names.Keys.ToList()),
                ("GetIndex", a => active),
                ("SetIndex", a => { active = (int)a[0]; return null; }),
                ("RemoveAt", a => names.Remove((int)a[0])));
            IAccessService presenter = new TerrainStatePresenter(
                Stub<ICurrentValueSource>.Create(),
                Stub<IFileDialogService>.Create(("RenameAsync", a => { messages.Add((string)a[0]); return System.Threading.Tasks.Task.CompletedTask; })),
                Stub<IObservableList>.Create(),
                Stub<IProjectStorageState>.Create(),
                Stub<IStyleWriter>.Create(),
                Stub<IEntityVisitor>.Create(),
                Stub<ICollectionQuery>.Create(("GetItemsPage", a => (IReadOnlyList<IPropertyProvider>)new IPropertyProvider[0])),
                store);

            Assert.True(presenter.CheckKey("After blast").GetAwaiter().GetResult());
            Assert.False(presenter.CheckKey("After blast").GetAwaiter().GetResult());
            Assert.Single(messages);
            Assert.Equal(new[] { "Original", "After blast" }, names.Values);

            presenter.DismissNotification(1).GetAwaiter().GetResult();

            Assert.Equal(2, active);
            Assert.Equal(new[] { 2 }, names.Keys);
            Assert.Throws<ArgumentException>(() => presenter.DismissNotification(2).GetAwaiter().GetResult());
        }
    }
}
