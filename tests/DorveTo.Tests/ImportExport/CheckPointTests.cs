using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DorveTo.Core.WPF.ViewModel.TerrainCheckPoints;
using Xunit;

namespace DorveTo.Tests.ImportExport
{
    /// <summary>
    /// Check points (job 41): PointStatisticsExporter takes each point's terrain height below it, shows
    /// the count and error statistics, and writes one CSV row a point with its error (point minus terrain).
    /// </summary>
    public class CheckPointTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "dorveto-check-" + Guid.NewGuid().ToString("N"));

        public CheckPointTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void CheckPointsAreComparedWithTheTerrainAndWritten()
        {
            string path = Path.Combine(folder, "check.csv");
            object[] shown = null;
            IPointImporter exporter = new PointStatisticsExporter(
                Fake<ITextService>.Make(("Apply", a => Task.FromResult(path))),
                Fake<IUnitSettings2>.Make(("LengthToDisplay", a => (double)a[0] * 1000)),
                Fake<IFileDialogService>.Make(),
                Fake<INumberFormatter>.Make(("GetDefaultFormat", a => ","), ("Format", a => ((double)a[0]).ToString("F3", CultureInfo.InvariantCulture))),
                Fake<IFormSubmitter>.Make(("TrySubmitFormAsync", a => { shown = a; return Task.FromResult(true); })));
            // The terrain lies at 100 + x / 100: 101 below the first point, 102 below the second.
            IMeasurementSource terrain = Fake<IMeasurementSource>.Make(("ComputeValue", a => 100 + ((Point2D)a[0]).X / 100));
            var points = new[]
            {
                Tuple.Create("CP1", (int?)1, new Vector32(100, 500, 101.02)),
                Tuple.Create("CP2", (int?)2, new Vector32(200, 500, 101.96)),
            };

            List<MeasurementRecord> records = exporter.ImportPointsAsync(points, terrain, p => Task.CompletedTask).GetAwaiter().GetResult();
            exporter.SavePoints(records, false).GetAwaiter().GetResult();

            Assert.Equal("2", shown[1]);
            string[] rows = File.ReadAllLines(path);
            Assert.Equal(3, rows.Length);
            Assert.Equal("CP1,1,100.000,500.000,101.020,101.000,0.020", rows[1]);
            Assert.Equal("CP2,2,200.000,500.000,101.960,102.000,-0.040", rows[2]);
        }

        [Fact]
        public void OkAndCancelCloseTheStatisticsDialogWithTheirResult()
        {
            // PopupWindow's DialogCloser.DialogResult binding reads DialogResult when it is raised, and
            // StatisticsDialogService lets the CSV be written only for true. (That service and the
            // view are WPF types.)
            var dialog = new TerrainCheckPointsStatisticsViewModel("2", "0.020", "0.040", "0.010", "0.030");
            var raised = new List<string>();
            ((INotifyPropertyChanged)dialog).PropertyChanged += (sender, e) => raised.Add(e.PropertyName);

            dialog.OkCommand.Execute(null);
            Assert.Equal(true, dialog.DialogResult);
            Assert.Equal(new[] { nameof(dialog.DialogResult) }, raised);

            dialog.CancelCommand.Execute(null);
            Assert.Equal(false, dialog.DialogResult);
        }

        [Fact]
        public void NoPointsShowNothing()
        {
            bool shown = false;
            IPointImporter exporter = new PointStatisticsExporter(Fake<ITextService>.Make(), Fake<IUnitSettings2>.Make(),
                Fake<IFileDialogService>.Make(), Fake<INumberFormatter>.Make(),
                Fake<IFormSubmitter>.Make(("TrySubmitFormAsync", a => { shown = true; return Task.FromResult(true); })));

            exporter.SavePoints(new List<MeasurementRecord>(), false).GetAwaiter().GetResult();

            Assert.False(shown);
        }
    }
}
