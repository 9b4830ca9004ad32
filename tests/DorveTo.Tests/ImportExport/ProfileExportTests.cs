using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Reflection;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Export;
using Xunit;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;

namespace DorveTo.Tests.ImportExport
{
    /// <summary>
    /// Profiles to CSV (job 44): ProfileExporter writes the selected terrain states' profiles of a
    /// profile line, one column each, thinned to the rows where a profile bends.
    /// </summary>
    public class ProfileExportTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "dorveto-profile-" + Guid.NewGuid().ToString("N"));

        public ProfileExportTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void ProfilesOfTwoStatesGoToOneCsvThinnedToTheirBends()
        {
            string path = Path.Combine(folder, "profile.csv");
            IStyledLayer line = Fake<IStyledLayer>.Make();
            // State 1: flat then rising; state 2: the same stations, two higher. Stations 1 and 3 lie
            // on straight runs of both and are thinned out.
            var profiles = new Dictionary<int, ReadOnlyFrameList>
            {
                [1] = Path2(new[] { 0.0, 1, 2, 3, 4 }, new[] { 10.0, 10, 10, 11, 12 }),
                [2] = Path2(new[] { 0.0, 1, 2, 3, 4 }, new[] { 12.0, 12, 12, 13, 14 }),
            };
            var exporter = new ProfileExporter(
                Fake<ITextService>.Make(("Apply", a => Task.FromResult(path)), ("IsValid", a => Task.FromResult(true))),
                Fake<IUnitSettings2>.Make(),
                Fake<IUnitConverter2>.Make(),
                Fake<IInputModeGuard>.Make(("CanEnterMode", a => Task.FromResult(true))),
                Fake<IFileDialogService>.Make(),
                Fake<IObservableList>.Make(("ObserveChanges", a => Observable.Never<IReadOnlyList<IPayloadReceiver>>())),
                Fake<INumberFormatter>.Make(("GetDefaultFormat", a => ","), ("Format", a => ((double)a[0]).ToString("F2", System.Globalization.CultureInfo.InvariantCulture))),
                Fake<IItemProvider>.Make(("GetFrames", a => profiles[(int)a[1]])),
                Fake<IIndexSource>.Make(("GetSelectedIndices", a => (IReadOnlyList<int>)new[] { 2 }),
                    ("GetColorMap", a => (IReadOnlyDictionary<int, Color>)new Dictionary<int, Color>())),
                Fake<IProgressDialogService>.Make(("LoadAdditionalContent", a => Task.FromResult(Fake<IProgressReporter>.Make(
                    ("OnStartAsync", b => (Func<double, Task>)(d => Task.CompletedTask)))))),
                Fake<ICollectionQuery>.Make(("GetItemsOrDefault", a => (IReadOnlyList<IPropertyProvider>)new IPropertyProvider[] { line })),
                Fake<IEventStreamProvider>.Make(("GetIndex", a => 1), ("GetNameAt", a => "State " + a[0])),
                Fake<IToastPresenter>.Make());

            ((IExportService)exporter).ExportProfileAsync(ProfileExportFormat.Csv).GetAwaiter().GetResult();

            string[] rows = File.ReadAllLines(path);
            Assert.Equal(4, rows.Length);
            Assert.EndsWith("State 2,State 1", rows[0]);
            Assert.Equal(new[] { "0.00,12.00,10.00", "2.00,12.00,10.00", "4.00,14.00,12.00" }, rows.Skip(1));
        }

        private static ReadOnlyFrameList Path2(double[] stations, double[] heights) =>
            new ReadOnlyFrameList(stations.Select((s, i) => new Point2D(s, heights[i])));
    }

    /// <summary>An interface answering the named calls with the given functions, the others with an empty value.</summary>
    public class Fake<T> : DispatchProxy
    {
        private Dictionary<string, Func<object[], object>> answers;

        internal static T Make(params (string Name, Func<object[], object> Answer)[] answers)
        {
            T fake = Create<T, Fake<T>>();
            ((Fake<T>)(object)fake).answers = answers.ToDictionary(a => a.Name, a => a.Answer);
            return fake;
        }

        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            if (answers.TryGetValue(targetMethod.Name, out Func<object[], object> answer))
            {
                return answer(args);
            }

            Type type = targetMethod.ReturnType;
            if (type == typeof(Task))
            {
                return Task.CompletedTask;
            }
            return type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
        }
    }
}
