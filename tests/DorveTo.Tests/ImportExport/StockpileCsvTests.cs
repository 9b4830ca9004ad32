using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Export;
using DorveTo.Core.Common.Domain.Input;
using DorveTo.Core.Common.Domain.Material;
using DorveTo.Core.Common.Toolkit.Color;
using DorveTo.Tests.ModelB;
using Xunit;

namespace DorveTo.Tests.ImportExport
{
    /// <summary>
    /// Stockpiles to CSV (job 42): ExportViewModel2 writes one row a stockpile with its volume (its
    /// cut against the reference state), its material, and the mass and cost from the material's
    /// density and price; a failed write is shown to the user.
    /// </summary>
    public sealed class StockpileCsvTests : IDisposable
    {
        private readonly string _folder = Directory.CreateTempSubdirectory().FullName;
        private readonly List<string> _told = new List<string>();

        public void Dispose() => Directory.Delete(_folder, true);

        private IExportService4 Export(string path)
        {
            var history = new ChangeTracker(Stub<IOrderResolver>.Create());
            IMaterialPalette materials = new MaterialCatalog(history, Stub<IFlushable>.Create());
            var gravel = materials.IndexOf(new Material("Gravel", true, 1.8, true, 12, Colors.Gray));
            // Terrain state 0 (current) against state 1: 30 m3 of fill (X) and 250 m3 of cut (Y).
            var pile = Stub<IScopedItem>.Create(
                ("GetName", _ => "Pile A"), ("GetOptionalIndex", _ => (int?)gravel),
                ("GetOutline", _ => new ReadOnlyPointList(new[] { new Point2D(0, 0), new Point2D(10, 0), new Point2D(10, 10), new Point2D(0, 10) })),
                ("GetRecords", _ => new[] { new MeasurementRecord2(0, 1, 30, 250, 0, 0, 0, 0, false, Guid.NewGuid()) }));
            var units = new UnitSetTracker(Stub<IDocumentModel>.Create());
            var progress = Stub<IProgressReporter>.Create(("OnStartAsync", _ => (Func<double, Task>)(__ => Task.CompletedTask)));

            return new ExportViewModel2(
                Stub<ITextService>.Create(("Apply", _ => Task.FromResult(path)), ("IsValid", _ => Task.FromResult(true))),
                null, units, null, null, null, null, null,
                Stub<IInputModeGuard>.Create(("CanEnterMode", _ => Task.FromResult(true))), null,
                Stub<IListSelection>.Create(), materials,
                Stub<IFileDialogService>.Create(("RenameAsync", a => { _told.Add((string)a[0]); return Task.CompletedTask; })),
                history, null,
                Stub<INumberFormatter>.Create(("GetDefaultFormat", _ => ";"), ("Format", a => ((double)a[0]).ToString("F2", CultureInfo.InvariantCulture))),
                Stub<IProgressDialogService>.Create(("LoadAdditionalContent", _ => Task.FromResult(progress))),
                null, null, Stub<IItemCollection3>.Create(("GetBaseItems", _ => new IPropertyProvider[] { pile })),
                null, null, null, null, null, null,
                Stub<IEventStreamProvider>.Create(("GetIndex", _ => 0), ("GetNameAt", a => (int)a[0] == 1 ? "Base" : "?")),
                Stub<IToastPresenter>.Create());
        }

        [Fact]
        public async Task EachStockpileIsARowWithItsVolumeMaterialMassAndCost()
        {
            var path = Path.Combine(_folder, "piles.csv");

            await Export(path).ExportStockpile(StockpileExportFormat.Csv);

            var lines = File.ReadAllLines(path);
            Assert.Equal(2, lines.Length);
            var row = lines[1].Split(';');
            Assert.Equal("Pile A", row[1]);
            // The 10 x 10 m outline: its area and its perimeter.
            Assert.Equal(new[] { "100.00", "40.00" }, row[3..5]);
            // Volume: cut minus fill; mass 1.8 t/m3 * 220 m3; cost 12 per t.
            Assert.Equal(new[] { "220.00", "Base" }, row[7..9]);
            Assert.Equal(new[] { "Gravel", "1.80", "396.00", "4752.00" }, row[11..]);
            Assert.Empty(_told);
        }

        [Fact]
        public async Task AFileThatCannotBeWrittenIsReportedAndNothingIsLeft()
        {
            var path = Path.Combine(_folder, "missing", "piles.csv");

            await Export(path).ExportStockpile(StockpileExportFormat.Csv);

            Assert.Contains(path, Assert.Single(_told));
            Assert.False(File.Exists(path));
        }
    }
}
