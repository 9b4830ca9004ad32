using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using DorveTo.Core.WPF.ViewModel;
using Xunit;

namespace DorveTo.Tests.Views
{
    /// <summary>
    /// Job 8 (terrain states add/rename/delete/switch): the terrain state bar sends the user's choices
    /// to the terrain state service and offers each action only where the project allows it.
    /// </summary>
    public class TerrainStateBarTests
    {
        private readonly States _states = new States();
        private readonly TerrainStateBarViewModel _bar;

        public TerrainStateBarTests()
        {
            _bar = new TerrainStateBarViewModel(new AppState(), _states, _states);
            _states.Editing.OnNext(true);
            _states.Renaming.OnNext(true);
            _states.Items.OnNext(new[] { Pair(1, "Before"), Pair(2, "After") });
            _states.Current.OnNext(1);
        }

        [Fact]
        public void TheUserAddsSwitchesRenamesAndDeletesStates()
        {
            _bar.AddCommand.Execute("Design");
            _bar.ActiveTerrainState = _bar.TerrainStates.Single(state => state.TerrainStateId == 2);
            _states.Current.OnNext(2);
            _bar.RenameCommand.Execute("Final");
            _bar.DeleteCommand.Execute(_bar.TerrainStates[0]);

            Assert.Equal(new[] { "add Design", "activate 2", "rename 2 Final", "delete 1" }, _states.Sent);
        }

        [Fact]
        public void AStateTheServiceMakesActiveIsShownAndNotSentBack()
        {
            _states.Current.OnNext(2);

            Assert.Equal(2, _bar.ActiveTerrainState.TerrainStateId);
            Assert.Empty(_states.Sent);
        }

        [Fact]
        public void TheLastStateCannotBeDeletedAndNoneWhileTheProjectIsNotEditable()
        {
            Assert.True(_bar.DeleteCommand.CanExecute(_bar.TerrainStates[0]));

            _states.Editing.OnNext(false);
            Assert.False(_bar.DeleteCommand.CanExecute(_bar.TerrainStates[0]));

            _states.Editing.OnNext(true);
            _states.Items.OnNext(new[] { Pair(1, "Before") });
            Assert.False(_bar.DeleteCommand.CanExecute(_bar.TerrainStates[0]));
        }

        [Fact]
        public void OnlyTheActiveStateCanBeRenamedAndOnlyWhenRenamingIsAllowed()
        {
            Assert.True(_bar.RenameCommand.CanExecute("New"));

            _states.Renaming.OnNext(false);
            Assert.False(_bar.RenameCommand.CanExecute("New"));
        }

        private static KeyValuePair<int, string> Pair(int id, string name) => new KeyValuePair<int, string>(id, name);

        private sealed class States : IAccessService, ITerrainStateQueries
        {
            public readonly List<string> Sent = new List<string>();
            public readonly BehaviorSubject<IReadOnlyList<KeyValuePair<int, string>>> Items =
                new BehaviorSubject<IReadOnlyList<KeyValuePair<int, string>>>(new KeyValuePair<int, string>[0]);
            public readonly BehaviorSubject<int> Current = new BehaviorSubject<int>(0);
            public readonly BehaviorSubject<bool> Editing = new BehaviorSubject<bool>(false);
            public readonly BehaviorSubject<bool> Renaming = new BehaviorSubject<bool>(false);

            public IObservable<IReadOnlyList<KeyValuePair<int, string>>> StateItems => Items;
            public IObservable<int> CurrentStateId => Current;
            public IObservable<bool> IsEditing => Editing;
            public IObservable<bool> IsReadOnly => Renaming;

            public Task SetTimeout(int stateId) => Send("activate " + stateId);
            public Task<bool> CheckKey(string name) => SendTrue("add " + name);
            public Task<bool> CheckAccess(int stateId, string name) => SendTrue("rename " + stateId + " " + name);
            public Task DismissNotification(int stateId) => Send("delete " + stateId);

            private Task Send(string text)
            {
                Sent.Add(text);
                return Task.CompletedTask;
            }

            private Task<bool> SendTrue(string text)
            {
                Sent.Add(text);
                return Task.FromResult(true);
            }
        }
    }
}
