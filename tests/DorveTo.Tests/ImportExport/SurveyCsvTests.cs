using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Export;
using DorveTo.Core.Common.Domain.Input;
using DorveTo.Tests.ModelB;
using Xunit;

namespace DorveTo.Tests.ImportExport
{
    /// <summary>
    /// Survey to CSV (job 41): SurveyExportHandler writes one row a survey point, with its number,
    /// position, name and layer, to the path the save dialog gives, and remembers the format; items
    /// that are not survey items are left out.
    /// </summary>
    public sealed class SurveyCsvTests : IDisposable
    {
        private readonly string _folder = Directory.CreateTempSubdirectory().FullName;

        public void Dispose() => Directory.Delete(_folder, true);

        private static IPropertyProvider Point(string name, int? number, Vector32 location)
        {
            PointElement point = null;
            point = Stub<PointElement>.Create(("GetName", _ => name), ("GetOrder", _ => number), ("GetLocation", _ => location),
                ("GetLayerId", _ => 3), ("Accept", a => { (a[0] as ItemVisitor2)?.Visit(point); return null; }));
            return point;
        }

        [Fact]
        public async Task EachSurveyPointIsARowOnItsLayer()
        {
            var path = Path.Combine(_folder, "survey.csv");
            SurveyExportFormat? remembered = null;
            IExportService3 export = new SurveyExportHandler(
                Stub<ITextService>.Create(("Apply", _ => Task.FromResult(path))), null, null, null,
                Stub<IExportFormatSelector>.Create(("SetSurveyFormat", a => { remembered = (SurveyExportFormat)a[0]; return null; })),
                Stub<IInputModeGuard>.Create(("CanEnterMode", _ => Task.FromResult(true))), null, null,
                Stub<IListSelection>.Create(("GetNameAt", a => (int)a[0] == 3 ? "Stakes" : "?")), Stub<IFileDialogService>.Create(), null, null,
                Stub<IDataProvider>.Create(("GetBlocks", _ => new[] { Point("P1", 1, new Vector32(100, 200, 5)), Stub<IPropertyProvider>.Create(), Point("P2", null, new Vector32(101.5, 200, 5.25)) })),
                Stub<IProgressDialogService>.Create(("LoadAdditionalContent", _ => Task.FromResult(Stub<IProgressReporter>.Create(("OnStartAsync", __ => (Func<double, Task>)(___ => Task.CompletedTask)))))),
                Stub<INumberFormatter>.Create(("GetDefaultFormat", _ => ","), ("Format", a => ((double)a[0]).ToString("F2", CultureInfo.InvariantCulture))),
                null, Stub<IHorizontalSystemProvider>.Create(), null, Stub<IToastPresenter>.Create(), null);

            await export.ExportAsync(SurveyExportFormat.Csv);

            var lines = File.ReadAllLines(path);
            Assert.Equal(new[] { "1,100.00,200.00,5.00,P1,Stakes", ",101.50,200.00,5.25,P2,Stakes" }, lines[1..]);
            Assert.Equal(SurveyExportFormat.Csv, remembered);
        }
    }
}
