using System.Collections.Generic;
using System.Threading.Tasks;
using DorveTo.Core.WPF.ViewModel;
using Xunit;

namespace DorveTo.Tests.Start
{
    /// <summary>
    /// Job 58 (help): each of the ribbon's five help items reaches its own command of the help
    /// service, through InterceptedService as the start maps it.
    /// </summary>
    public class HelpItemsTests
    {
        private sealed class Commands : IAsyncCommands2
        {
            public readonly List<string> Calls = new List<string>();

            private Task Call(string name)
            {
                Calls.Add(name);
                return Task.CompletedTask;
            }

            public Task StartAsync() => Call("Start");
            public Task StopAsync() => Call("Stop");
            public Task PauseAsync() => Call("Pause");
            public Task ResumeAsync() => Call("Resume");
            public Task RefreshAsync() => Call("Refresh");
            public Task LoadAsync() => Call("Load");
            public Task SaveAsync() => Call("Save");
            public Task ResetAsync() => Call("Reset");
            public Task OpenAsync() => Call("Open");
            public Task ReadPointsAsync() => Call("ReadPoints");
            public Task ExportAsync() => Call("Export");
            public Task ImportAsync() => Call("Import");
            public Task CloseAsync() => Call("Close");
        }

        [Fact]
        public void EachHelpItemRunsItsOwnCommand()
        {
            var commands = new Commands();
            var help = new HelpViewModel(new InterceptedService(commands));

            help.CommandLineInterfaceCommand.Execute(null);
            help.SoftwareLicenseCommand.Execute(null);
            help.GettingStartedCommand.Execute(null);
            help.ViewingSplitScreenCommand.Execute(null);
            help.ViewingTilesCommand.Execute(null);

            Assert.Equal(new[] { "Open", "ReadPoints", "Export", "Import", "Close" }, commands.Calls);
        }
    }
}
