using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Project;
using DorveTo.Core.Common.Domain.ProjectContent;
using DorveTo.Core.Common.Toolkit.Observable;
using DorveTo.Vs.WPF.ViewModel.ProjectContent;
using Xunit;

namespace DorveTo.Tests.Views
{
    /// <summary>
    /// Job 10 (project content): the project content list follows the layers and items the project
    /// reports, and its buttons show, hide, turn on and off, pin and unpin through the project content
    /// service.
    /// </summary>
    public class ProjectContentTests
    {
        private readonly Content _content = new Content();
        private readonly ProjectContentViewModel _list;

        public ProjectContentTests()
        {
            _list = new ProjectContentViewModel(new AppState(), _content, _content, _content, _content, _content);
            _content.Operations.OnNext(new List<ProjectContentOperationDto>
            {
                Layer(1, "Survey", true), Layer(2, "Design", false),
                Item(1, 10, "Kerb"), Item(1, 11, "Wall"), Item(2, 12, "Pad"),
            });
        }

        [Fact]
        public void TheListFollowsTheLayersAndItemsTheProjectReports()
        {
            Assert.Equal(new[] { "Design", "Survey" }, _list.Layers.Select(layer => layer.Name));
            Assert.Equal(new[] { "Kerb", "Wall" }, _list.Layers[1].ProjectItems.Select(item => item.Descriptor));

            _content.Operations.OnNext(new List<ProjectContentOperationDto>
            {
                new ProjectContentItemUpdateOperationDto { LayerId = 2, Item = new ProjectContentItemDto { Id = 11, Descriptor = "Wall", IsVisible = true } },
                new ProjectContentItemRemoveOperationDto { LayerId = 1, ItemId = 10 },
                new ProjectContentLayerRemoveOperationDto { LayerId = 1 },
            });

            Assert.Equal(new[] { "Design" }, _list.Layers.Select(layer => layer.Name));
            Assert.Equal(new[] { "Pad", "Wall" }, _list.Layers[0].ProjectItems.Select(item => item.Descriptor));
        }

        [Fact]
        public void ALayerThatStillHoldsItemsCannotBeRemoved()
        {
            var removal = new List<ProjectContentOperationDto> { new ProjectContentLayerRemoveOperationDto { LayerId = 1 } };

            Assert.ThrowsAny<Exception>(() => _content.Operations.OnNext(removal));
        }

        [Fact]
        public void TheButtonsReachTheProjectContentService()
        {
            _list.HideAllItemsCommand.Execute(null);
            _list.ShowAllItemsCommand.Execute(null);
            _list.TurnSelectionOffCommand.Execute(null);
            _list.PinSelectionCommand.Execute(null);
            _list.UnpinSelectionCommand.Execute(null);
            _list.CommitProjectContentCommand.Execute(null);

            Assert.Equal(new[] { "all enabled False", "all enabled True", "flags False False", "pinned True", "pinned False", "commit" },
                _content.Sent);
        }

        private static ProjectContentOperationDto Layer(int id, string name, bool active) =>
            new ProjectContentLayerCreateOperationDto { Layer = new ProjectContentLayerDto { Id = id, Name = name, IsActive = active, AllowRenaming = true } };

        private static ProjectContentOperationDto Item(int layerId, int id, string name) =>
            new ProjectContentItemCreateOperationDto
            {
                LayerId = layerId,
                Item = new ProjectContentItemDto { Id = id, Descriptor = name, IsVisible = true, ProjectItemType = ProjectItemType.Boundary },
            };

        private sealed class Content : IBatchOperations, IProjectContentChanges, IAsyncControl, IOptionCatalog, IPlaybackController
        {
            public readonly List<string> Sent = new List<string>();
            public readonly Subject<List<ProjectContentOperationDto>> Operations = new Subject<List<ProjectContentOperationDto>>();

            public IObservable<List<ProjectContentOperationDto>> OperationsChanges() => Operations;
            public IObservable<int> OperationCountChanges() => Observable.Never<int>();
            public IObservable<bool> IsBusyChanges() => Observable.Never<bool>();
            public IObservable<ObservableBoolean> StatusChanges() => Observable.Never<ObservableBoolean>();
            public IObservable<bool> IsReadOnlyChanges() => Observable.Never<bool>();

            public Task DeleteItems(IReadOnlyCollection<int> indices) => Send("select");
            public Task MoveItems(IReadOnlyCollection<int> indices) => Send("move");
            public Task CopyItems(IReadOnlyCollection<int> indices) => Send("copy");
            public Task SetItemsVisible(IReadOnlyCollection<int> indices, bool visible) => Send("visible " + visible);
            public Task SetItemsLocked(IReadOnlyCollection<int> indices, bool locked) => Send("locked " + locked);
            public Task InsertItem(int index, string name, int? parentIndex) => Send("insert");
            public Task Initialize() => Send("initialize");
            public Task RemoveItem(int index) => Send("remove");
            public Task AssignItems(int targetIndex, IEnumerable<int> indices) => Send("assign");
            public Task SetAllEnabled(bool enabled) => Send("all enabled " + enabled);
            public Task SetAllFlags(bool first, bool second) => Send($"flags {first} {second}");
            public Task Commit() => Send("commit");
            public Task SetRecording(bool recording) => Send("pinned " + recording);

            public Task StartAsync() => Send("cut");
            public Task StopAsync() => Send("stop");
            public Task PauseAsync() => Send("pause");
            public Task SeekAsync(int position) => Send("seek");

            public IObservable<IReadOnlyList<KeyValuePair<int, string>>> OptionsChanges() => Observable.Never<IReadOnlyList<KeyValuePair<int, string>>>();
            public IObservable<int> CountChanges() => Observable.Never<int>();
            public Task<bool> ValidateName(string name) => Task.FromResult(true);
            public Task SaveChangesAsync() => Send("save layers");
            public Task<bool> TryRenameItem(int id, string name) => Task.FromResult(true);
            public Task DeleteItemAsync(int id) => Send("delete layer");
            public Task ResetAsync() => Send("reset");

            public Task WaitForFramesAsync(int frameCount) => Send("wait");
            public Task SeekAsync(double position, bool resume) => Send("seek");
            public Task SetVolumeAsync(double volume) => Send("volume");
            public Task SetLoopAsync(bool loop) => Send("loop");
            public Task ResumeAsync() => Send("resume");

            private Task Send(string text)
            {
                Sent.Add(text);
                return Task.CompletedTask;
            }
        }
    }
}
