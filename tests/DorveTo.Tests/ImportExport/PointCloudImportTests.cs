using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.ImportPreprocess;
using DorveTo.Tests.ModelB;
using DorveTo.Tests.Wiring;
using Xunit;

namespace DorveTo.Tests.ImportExport
{
    /// <summary>
    /// Job 17 (point cloud import): ImportPreprocessor2 analyses a LAS file, waits on its box for the
    /// settings, and with them SurveyMapBuilder writes the chosen grids, which RasterValidator checks
    /// with gdalinfo (the stubs/gdalinfo stand-in); inserting the box hands the grids to the import.
    /// The settings dialog (ImportSettingsService) is WPF: its answer is handed in.
    /// </summary>
    [Collection("SchedulerBridge")]
    public class PointCloudImportTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "dorveto-point-cloud-" + Guid.NewGuid().ToString("N"));

        public PointCloudImportTests() => Directory.CreateDirectory(folder);

        public void Dispose() => Directory.Delete(folder, true);

        [Fact]
        public async Task TheChosenGridsOfALasFileAreWrittenCheckedAndImported()
        {
            // Ground points (class 2) every metre over 20 x 20 m from (500000, 5000000) in UTM zone 33N,
            // 100 m high at the west edge and rising 1 m a metre eastwards.
            var points = from column in Enumerable.Range(0, 21)
                         from row in Enumerable.Range(0, 21)
                         select ((500000 + column - 10) * 2, (5000000 + row - 20) * 2, 10000 + column * 100, (byte)2, (ushort)0x8000);
            string las = Path.Combine(folder, "survey.las");
            File.WriteAllBytes(las, PointCloudReaderTests.Las(("Scanner", points.ToArray())));

            SchedulerBridge.SetHost(Stub<ITaskScheduling>.Create(("FireAndForget", args => ((Func<Task>)args[0])())));
            var catalog = new CoordinateSystemCatalog2(Stub<ILinearSolver>.Create());
            ((IRefreshable2)catalog).Refresh();
            ICoordinateSystemService systems = catalog;
            ICoordinateSystemFactory2 rasters = new RasterCache(new CoordinateSystemCatalog2(null));
            var settingsAsked = new TaskCompletionSource<int>(TaskCreationOptions.RunContinuationsAsynchronously);
            var finished = new TaskCompletionSource<int>(TaskCreationOptions.RunContinuationsAsynchronously);
            var imported = new TaskCompletionSource<IReadOnlyCollection<string>>(TaskCreationOptions.RunContinuationsAsynchronously);
            var boxes = Stub<IImportJobUpdater>.Create(
                ("SetPreprocessState", args => (ImportPreprocessState)args[3] == ImportPreprocessState.Settings && settingsAsked.TrySetResult((int)args[0])),
                ("SetTitle", args => finished.TrySetResult((int)args[0])),
                ("SetDisplayName", args => finished.TrySetException(new Exception((string)args[2]))));
            IStepController steps = new ImportPreprocessor(Stub<IGuiModeSource>.Create(), boxes, Stub<IFileDialogService>.Create(), Stub<Cache2>.Create(),
                Stub<IBrowserInfo>.Create());
            IFileCleaner names = new FileNameAllocator();
            var temp = Stub<IBrowserInfo>.Create(("GetDescription", _ => folder));
            // What the settings dialog gives back: UTM zone 33N, the elevation grid of the high points
            // and the image.
            var dialog = Stub<IRemoteGateway>.Create(("SaveAsync", _ => Task.FromResult(
                new ProjectSettings(true, true, false, false, systems.LookupHorizontalSystem(32633), new List<byte>(), false, null, true))));
            IGroupProcessor import = new ImportPreprocessor2(systems, names, dialog, steps,
                new SurveyMapBuilder(systems, names, new RasterValidator(Stub<ITextSetting>.Create(), rasters), new TextValueFactory(), temp, rasters),
                Stub<IProjectStorageState>.Create(("GetFileName", _ => folder)), rasters);
            IAsyncCounter box = new InterceptedService2(null, steps);

            import.ProcessGroups(new[] { las }, paths => { imported.TrySetResult(paths); return Task.CompletedTask; });
            int job = await settingsAsked.Task.WaitAsync(TimeSpan.FromMinutes(1));
            await box.ResetAsync(job);
            Assert.Equal(job, await finished.Task.WaitAsync(TimeSpan.FromMinutes(1)));
            await box.IncrementAsync(job);
            IReadOnlyCollection<string> grids = await imported.Task.WaitAsync(TimeSpan.FromMinutes(1));

            Assert.Equal(2, grids.Count);
            using (IElevationGrid elevation = rasters.CreateCoordinateSystem(grids.First(), null, 0f))
            {
                // Seven cells of 20/7 m a side; each takes the lowest of its points, then the median
                // of the cells two around it, so the heights of 100 to 120 m give 103 to 118 m.
                Assert.Equal(103d, elevation.GetMinValue());
                Assert.Equal(118d, elevation.GetMaxValue());
            }

            Assert.True(rasters.TryGetDisplayName(grids.Last(), out _));
        }
    }
}
