using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using DorveTo.Tests.ModelB;
using Xunit;

namespace DorveTo.Tests.Views
{
    /// <summary>
    /// Job 27 (water): the water service makes one water area per drawn boundary at the boundary's
    /// highest point, and shows the selected area's water level.
    /// </summary>
    public class WaterAreaTests
    {
        private readonly List<(double Level, ReadOnlyPointList Outline)> _made = new List<(double, ReadOnlyPointList)>();
        private readonly List<List<IPropertyProvider>> _added = new List<List<IPropertyProvider>>();
        private readonly Subject<IReadOnlyList<ITreeNode>> _selection = new Subject<IReadOnlyList<ITreeNode>>();
        private IStrokeStyleProvider[] _boundaries = Array.Empty<IStrokeStyleProvider>();
        private readonly IProgressReporter2 _water;

        public WaterAreaTests()
        {
            _water = new IntersectionViewModel(Stub<IUnitSettings2>.Create(("LengthToDisplay", a => (double)a[0] * 1000d)),
                Stub<IConverterFactory>.Create(), Stub<IInputModeGuard>.Create(("CanEnterMode", _ => Task.FromResult(true))),
                Stub<IListSelection>.Create(), Stub<IProjectItemNamer>.Create(), Stub<IAsyncNameChecker>.Create(),
                Stub<IObservableList>.Create(), Stub<IProgressDialogService>.Create(),
                Stub<IItemFactory>.Create(("CreateDistanceLabel", a => { _made.Add(((double)a[5], (ReadOnlyPointList)a[6])); return Stub<AreaResult>.Create(); })),
                Stub<IStyleWriter>.Create(),
                Stub<IItemCollection3>.Create(("GetItemChanges", _ => _selection),
                    ("AddRange", a => { _added.Add(((IEnumerable<IPropertyProvider>)a[0]).ToList()); return null; })),
                Stub<IDataProvider>.Create(("GetPoints", _ => _boundaries)),
                Stub<IPagedSource>.Create(), Stub<IDocumentModel>.Create(), Stub<IEventStreamProvider>.Create());
        }

        [Fact]
        public void EachBoundaryBecomesAWaterAreaAtItsHighestPoint()
        {
            _boundaries = new[] { Boundary(1d, 4d, 2d), Boundary(7d, 3d, 5d) };

            _water.Begin().Wait();

            Assert.Equal(new[] { 4d, 7d }, _made.Select(area => area.Level));
            Assert.Equal(4, _made[0].Outline.Count());
            Assert.Equal(2, Assert.Single(_added).Count);
        }

        [Fact]
        public void TheSelectedAreasWaterLevelIsShownInMillimetres()
        {
            var shown = new List<double>();
            _water.ObserveProgress().Subscribe(shown.Add);
            var area = Stub<AreaResult>.Create(("GetWaterLevel", _ => 2.5d), ("GetHeight", _ => 1));

            _selection.OnNext(new[] { Stub<ITreeNode>.Create(("get_SelectedItem", _ => area)) });

            Assert.Equal(2500d, Assert.Single(shown));
        }

        private static IStrokeStyleProvider Boundary(params double[] heights)
        {
            var corners = new[] { (0d, 0d), (10d, 0d), (10d, 10d), (0d, 10d) };
            var ring = GeometryExtensions5.WrapRing(corners.Select((c, i) => new Vector32(c.Item1, c.Item2, heights[i % heights.Length])));
            return Stub<IStrokeStyleProvider>.Create(("GetStrokeStyle", _ => ring));
        }
    }
}
