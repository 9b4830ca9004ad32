using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using DorveTo.Vs.WPF.ViewModel.Tools;
using Xunit;

namespace DorveTo.Tests.Views
{
    /// <summary>
    /// Job 23 (select, cut, copy, paste): the tools tab runs the selection tools and cut, copy and
    /// paste, and offers pasting and selecting within only where the project allows it.
    /// </summary>
    public class SelectionToolsTests
    {
        [Fact]
        public void TheToolsRunAndPasteAndSelectWithinFollowTheProject()
        {
            var tools = new Tools();
            var tab = new ToolsViewModel(new AppState(), new InputModeKeeper(), tools, tools, tools, tools);

            tab.FlushSelectionToolsCommand.Execute(null);
            tab.CutCommand.Execute(null);
            tab.CopyCommand.Execute(null);
            tab.PasteCommand.Execute(null);
            tools.Pages.OnNext(true);
            tools.Within.OnNext(true);

            Assert.Equal(new[] { "select", "cut", "copy", "paste" }, tools.Sent);
            Assert.True(tab.AllowsPasting);
            Assert.True(tab.AllowsSelectWithin);
        }

        private sealed class Tools : IAsyncControl, IPageState, IFlushable3, ISelectionPolicy
        {
            public readonly List<string> Sent = new List<string>();
            public readonly Subject<bool> Pages = new Subject<bool>();
            public readonly Subject<bool> Within = new Subject<bool>();

            public Task StartAsync() => Send("cut");
            public Task StopAsync() => Send("copy");
            public Task PauseAsync() => Send("paste");
            public Task SeekAsync(int position) => Send("seek");
            public IObservable<bool> HasPages() => Pages;
            public Task FlushAsync() => Send("select");
            public IObservable<bool> AllowsSelectWithin => Within;
            public IObservable<bool> CanSelectChanges() => Observable.Never<bool>();

            private Task Send(string text)
            {
                Sent.Add(text);
                return Task.CompletedTask;
            }
        }
    }
}
