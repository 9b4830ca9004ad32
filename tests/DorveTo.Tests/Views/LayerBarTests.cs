using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using DorveTo.Core.Resources.L10N.Common;
using DorveTo.Core.WPF.ViewModel.Contract;
using DorveTo.Tests.ModelB;
using DorveTo.Vs.WPF.ViewModel.Layer;
using DorveTo.Vs.WPF.ViewModel.ProjectContent;
using Xunit;

namespace DorveTo.Tests.Views
{
    /// <summary>
    /// Job 9 (layers add/rename/delete/move-to): the layer bar sends the user's choices to the layer
    /// service and follows the layers and the active layer that the service reports; a new layer
    /// that the project content commits is put into rename.
    /// </summary>
    public class LayerBarTests
    {
        private readonly Layers _layers = new Layers();
        private readonly BehaviorSubject<bool> _ready = new BehaviorSubject<bool>(true);
        private readonly LayerViewModel _bar;

        public LayerBarTests()
        {
            _bar = new LayerViewModel(new Readiness(_ready), _layers, null);
            _layers.Items.OnNext(new[] { Pair(-1, "Default"), Pair(4, "Kerbs") });
            _layers.Active.OnNext(4);
        }

        [Fact]
        public void TheUserAddsRenamesDeletesAndMovesToLayers()
        {
            _bar.LayerAddedCommand.Execute("Trees");
            _bar.LayerRenameCommand.Execute(Tuple.Create(_bar.ActiveLayer, "Edges"));
            _bar.LayerDeletedCommand.Execute(_bar.ActiveLayer);
            _bar.MoveToLayer.Execute(null);

            Assert.Equal(new[] { "add Trees", "rename 4 Edges", "delete 4", "move" }, _layers.Sent);
        }

        [Fact]
        public void TheBarShowsTheServicesLayersAndActiveLayer()
        {
            Assert.Equal(new[] { "Default", "Kerbs" }, _bar.Layers.Select(layer => layer.Header));
            Assert.False(_bar.Layers[0].IsEditable);
            Assert.Equal(4, _bar.ActiveLayer.LayerId);

            _layers.Active.OnNext(-1);
            Assert.Equal(-1, _bar.ActiveLayer.LayerId);
            Assert.Empty(_layers.Sent);
        }

        [Fact]
        public void MovingToALayerNeedsLayersAndAReadyStructure()
        {
            Assert.True(_bar.AllowsMoveToLayer);

            _ready.OnNext(false);
            Assert.False(_bar.AllowsMoveToLayer);

            _ready.OnNext(true);
            _layers.Items.OnNext(new KeyValuePair<int, string>[0]);
            Assert.False(_bar.AllowsMoveToLayer);
        }

        [Fact]
        public void TheNewLayerThatTheProjectContentCommitsIsPutIntoRename()
        {
            var names = Stub<IListSelection>.Create(("IndexOfName", a => (string)a[0] == StringResources.NewLayer ? 7 : -1));
            var content = new ProjectContentPresenter(Stub<ICurrentValueSource>.Create(), names, null, Stub<IObservableList>.Create(),
                Stub<IProjectStorageState>.Create(), null, null, null, Stub<IItemCollection3>.Create(), Stub<EventSourceHub>.Create(), null,
                Stub<IEventStreamProvider>.Create());
            var list = new ProjectContentViewModel(new AppState(), content, content, null, null, null);
            var renamed = new List<int>();
            ((IProjectContentViewModelService)list).LayerRenameRequestObservable.Subscribe(renamed.Add);

            list.CommitProjectContentCommand.Execute(null);

            Assert.Equal(new[] { 7 }, renamed);
        }

        private static KeyValuePair<int, string> Pair(int id, string name) => new KeyValuePair<int, string>(id, name);

        private sealed class Readiness : IReadinessSource
        {
            private readonly IObservable<bool> _ready;

            public Readiness(IObservable<bool> ready) => _ready = ready;

            public IObservable<bool> IsReadyChanges() => _ready;
        }

        private sealed class Layers : IOptionCatalog
        {
            public readonly List<string> Sent = new List<string>();
            public readonly BehaviorSubject<IReadOnlyList<KeyValuePair<int, string>>> Items =
                new BehaviorSubject<IReadOnlyList<KeyValuePair<int, string>>>(new KeyValuePair<int, string>[0]);
            public readonly BehaviorSubject<int> Active = new BehaviorSubject<int>(0);

            public IObservable<IReadOnlyList<KeyValuePair<int, string>>> OptionsChanges() => Items;
            public IObservable<int> CountChanges() => Active;
            public Task<bool> ValidateName(string name) => Send("add " + name);
            public Task SaveChangesAsync() => Send("save");
            public Task<bool> TryRenameItem(int id, string name) => Send("rename " + id + " " + name);
            public Task DeleteItemAsync(int id) => Send("delete " + id);
            public Task ResetAsync() => Send("move");

            private Task<bool> Send(string text)
            {
                Sent.Add(text);
                return Task.FromResult(true);
            }
        }
    }
}
