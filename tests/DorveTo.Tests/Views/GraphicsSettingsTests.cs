using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Graphics;
using DorveTo.Core.WPF.ViewModel.Backstage;
using Xunit;

namespace DorveTo.Tests.Views
{
    /// <summary>
    /// Job 55 (graphics quality): the slider shows the stored setting; a position the user picks is
    /// saved when the settings close, once; a setting the store reports is not saved back.
    /// </summary>
    public class GraphicsSettingsTests
    {
        [Fact]
        public void TheChosenQualityIsSavedOnClosingAndTheStoredOneIsNotSentBack()
        {
            var store = new Store();
            var settings = new GraphicsSettingsViewModel(new AppState(), store);

            store.Setting.OnNext(GraphicsSetting.High);
            settings.HandleGraphicsSettingsClosed();
            Assert.Equal(2, settings.SelectedGraphicsSettingSliderValue);
            Assert.Empty(store.Saved);

            settings.SelectedGraphicsSettingSliderValue = 0;
            settings.HandleGraphicsSettingsClosed();
            settings.HandleGraphicsSettingsClosed();
            Assert.Equal(new[] { GraphicsSetting.Low }, store.Saved);
        }

        /// <summary>The program's store keeps the chosen quality under the settings key and reports it back.</summary>
        [Fact]
        public async Task TheStoreReportsNormalUntilAQualityIsSavedThenTheSavedOne()
        {
            IGraphicsSettingsStore store = new SurveyorViewModel(null, null, new DorveTo.Tests.ModelB.SettingsInMemory(), null, null, null);
            var seen = new List<GraphicsSetting>();
            store.SettingChanges().Subscribe(seen.Add);

            await store.SaveSetting(GraphicsSetting.High);

            Assert.Equal(new[] { GraphicsSetting.Normal, GraphicsSetting.High }, seen);
        }

        private sealed class Store : IGraphicsSettingsStore
        {
            public readonly Subject<GraphicsSetting> Setting = new Subject<GraphicsSetting>();
            public readonly List<GraphicsSetting> Saved = new List<GraphicsSetting>();

            public IObservable<string> NameChanges() => new Subject<string>();
            public IObservable<GraphicsSetting> SettingChanges() => Setting;

            public Task SaveSetting(GraphicsSetting setting)
            {
                Saved.Add(setting);
                return Task.CompletedTask;
            }

            public Task SetName(string name) => Task.CompletedTask;
            public Task Reset() => Task.CompletedTask;
        }
    }
}
