using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Export;
using DorveTo.Core.WPF.ViewModel.ViewModel;
using Xunit;

namespace DorveTo.Tests.Views
{
    /// <summary>
    /// Jobs 41-46 (export and reports): the export tab offers each format list, remembers the formats
    /// chosen and runs each export with the chosen format.
    /// </summary>
    public class ExportTests
    {
        private readonly Exports _exports = new Exports();
        private readonly ExportViewModel _tab;

        public ExportTests()
        {
            _exports.Settings.SetSurveyFormat(SurveyExportFormat.Kml);
            _exports.Settings.SetProfileFormat(ProfileExportFormat.Dxf);
            _tab = new ExportViewModel(new AppState(), _exports, _exports, _exports, _exports, _exports, _exports);
        }

        [Fact]
        public void EachExportRunsWithTheChosenFormat()
        {
            _tab.ActiveSurveyExportFormat = SurveyExportFormat.Shp;
            _tab.ExportSurvey.Execute(null);
            _tab.ExportProfilesCommand.Execute(null);
            _tab.IsPileTableChecked = true;
            _tab.ExportStockpilesToPdf.Execute(null);
            _tab.ExportTerrainElevation.Execute(null);
            _tab.CheckPointsCommand.Execute(null);

            Assert.Equal(new[] { "remember survey Shp", "survey Shp", "profiles Dxf", "pdf False True False", "elevation Tif", "check points" },
                _exports.Sent);
        }

        [Fact]
        public void TheRememberedFormatsAreShownAndNotSentBack()
        {
            Assert.Equal(SurveyExportFormat.Kml, _tab.ActiveSurveyExportFormat);
            Assert.Equal(ProfileExportFormat.Dxf, _tab.ActiveProfileExportFormat);
            Assert.Empty(_exports.Sent);
        }

        [Fact]
        public void TheProfilesExportIsOfferedWhileTheProfileExporterAllowsIt()
        {
            _exports.Exportable.OnNext(true);
            Assert.True(_tab.AllowsExportProfiles);
            _exports.Exportable.OnNext(false);
            Assert.False(_tab.AllowsExportProfiles);
        }

        private sealed class Exports : IExportService, IExportService2, IExportService3, IExportService4, IExportService5, IAsyncSession
        {
            public readonly List<string> Sent = new List<string>();
            public readonly ExportFormatSettings Settings = new ExportFormatSettings();

            public readonly Subject<bool> Exportable = new Subject<bool>();

            public IObservable<bool> ObserveExportable() => Exportable;
            public Task ExportProfileAsync(ProfileExportFormat format) => Send("profiles " + format);
            public Task ExportImage(TerrainImageExportFormat format) => Send("image " + format);
            public Task ExportElevation(TerrainElevationExportFormat format) => Send("elevation " + format);
            public Task ExportAsync(SurveyExportFormat format) => Send("survey " + format);
            public Task ExportCheckPointsAsync() => Send("check points");
            public Task ExportStockpile(StockpileExportFormat format) => Send("stockpiles " + format);
            public Task ExportCutFillMap(CutFillMapExportFormat format) => Send("cut fill " + format);
            public Task ExportWithFlags(bool first, bool second, bool third) => Send($"pdf {first} {second} {third}");
            public Task<ExportFormatSettings> GetExportSettingContentAsync() => Task.FromResult(Settings);
            public Task SetSurveyExportFormatAsync(SurveyExportFormat exportFormat) => Send("remember survey " + exportFormat);
            public Task SetTerrainImageExportFormatAsync(TerrainImageExportFormat exportFormat) => Send("remember image " + exportFormat);
            public Task SetStockPilePdfExportFormatAsync(StockpileExportFormat exportFormat) => Send("remember stockpiles " + exportFormat);
            public Task SetProfileExportFormatAsync(ProfileExportFormat exportFormat) => Send("remember profiles " + exportFormat);
            public Task BeginAsync() => Send("copy viewport");
            public Task EndAsync() => Send("save viewport");
            public Task RestartAsync() => Send("copy profile");
            public Task FlushAsync() => Send("save profile");

            private Task Send(string text)
            {
                Sent.Add(text);
                return Task.CompletedTask;
            }
        }
    }
}
