using System;
using System.Collections.Generic;
using DorveTo.Core.Common.Domain.ImportPreprocess;
using DorveTo.Core.WPF.ViewModel.PreprocessList;
using Xunit;

namespace DorveTo.Tests.Views
{
    /// <summary>
    /// Job 16 (raster preprocess queue): each queued raster's box reports its buttons, with its id,
    /// through the preprocess box service that the queue listens to, and shows its state.
    /// </summary>
    public class PreprocessBoxTests
    {
        private static readonly Dictionary<ImportPreprocessState, string> Messages = new Dictionary<ImportPreprocessState, string>
        {
            [ImportPreprocessState.Busy] = "Preprocessing",
        };

        [Fact]
        public void TheBoxesButtonsReachTheQueueWithTheBoxesId()
        {
            var service = new PreprocessBoxObservableService();
            IPreprocessBoxObservables queue = service;
            var heard = new List<string>();
            queue.UserClickedRunPreprocessObservable.Subscribe(id => heard.Add("run " + id));
            queue.UserClickedSettingsForPreprocessObservable.Subscribe(id => heard.Add("settings " + id));
            queue.UserCanceledPreprocessObservable.Subscribe(id => heard.Add("cancel " + id));
            queue.UserInsertedPreprocessedFileObservable.Subscribe(id => heard.Add("insert " + id));
            queue.UserAcceptedErrorObservable.Subscribe(id => heard.Add("accept error " + id));
            var box = new PreprocessBoxViewModel(service, Messages, "dem.tif", ImportPreprocessState.Settings, 7, "Settings");

            box.SettingsCommand.Execute(null);
            box.RunPreprocessCommand.Execute(null);
            box.CancelPreprocessCommand.Execute(null);
            box.InsertPreprocessedFileCommand.Execute(null);
            box.AcceptErrorCommand.Execute(null);

            Assert.Equal(new[] { "settings 7", "run 7", "cancel 7", "insert 7", "accept error 7" }, heard);
        }

        [Fact]
        public void TheStatusShowsTheStatesMessageOrTheError()
        {
            var box = new PreprocessBoxViewModel(new PreprocessBoxObservableService(), Messages, "dem.tif", ImportPreprocessState.Busy, 1, "Settings");
            Assert.Equal("Preprocessing", box.StatusText);
            Assert.True(box.ShowProgressBar);

            box.State = ImportPreprocessState.Error;
            box.ErrorMessage = "No elevation band";
            Assert.Equal("No elevation band", box.StatusText);
            Assert.False(box.ShowProgressBar);
        }
    }
}
