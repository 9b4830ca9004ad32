using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.NamingInfo;
using DorveTo.Vs.WPF.ViewModel.Structure;
using Xunit;

namespace DorveTo.Tests.Views
{
    /// <summary>
    /// Job 26 (structure naming and numbering): the structure tab sends the name, number and numbering
    /// choice to the naming service, applies them, and shows the naming of the selection.
    /// </summary>
    public class StructureNamingTests
    {
        private readonly Naming _naming = new Naming();
        private readonly StructureViewModel _tab;

        public StructureNamingTests()
        {
            _tab = new StructureViewModel(new AppState(), _naming, null);
        }

        [Fact]
        public void TheUserNamesAndNumbersAndAppliesThem()
        {
            _tab.ActiveDescriptor = "Kerb";
            _tab.ActiveNumber = 4;
            _tab.UseActiveNumber = true;
            _tab.ApplyNamesCommand.Execute(null);
            _tab.ApplyNameVisibilityCommand.Execute(null);

            Assert.Equal(new[] { "name Kerb", "number 4", "numbered True", "apply names", "apply types" }, _naming.Sent);
        }

        [Fact]
        public void TheSelectionsNamingIsShownNotSentBackAndNoneDisablesTheControls()
        {
            _naming.Info.OnNext(new NamingInfo { Descriptor = "Wall", Number = 7, UseNumber = true });
            Assert.Equal("Wall", _tab.ActiveDescriptor);
            Assert.Equal(7, _tab.ActiveNumber);
            Assert.True(_tab.EnableNamingControls);

            _naming.Info.OnNext(null);
            Assert.Equal(string.Empty, _tab.ActiveDescriptor);
            Assert.False(_tab.EnableNamingControls);
            Assert.Empty(_naming.Sent);
        }

        private sealed class Naming : INamingSelectionService
        {
            public readonly List<string> Sent = new List<string>();
            public readonly Subject<NamingInfo> Info = new Subject<NamingInfo>();

            public IObservable<NamingInfo> NamingInfoChanged => Info;
            public Task Rename(string name) => Send("name " + name);
            public Task ApplyDescriptors() => Send("apply names");
            public Task ApplyTypes() => Send("apply types");
            public Task SetItemIndex(int index) => Send("number " + index);
            public Task SetItemEnabled(bool enabled) => Send("numbered " + enabled);

            private Task Send(string text)
            {
                Sent.Add(text);
                return Task.CompletedTask;
            }
        }
    }
}
