using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reflection;
using DorveTo.Tests.ImportExport;
using Xunit;

namespace DorveTo.Tests.Geometry
{
    /// <summary>
    /// The terrain lens's automatic elevation range: TerrainLensViewModel scans the group's
    /// elevation grids through RangeAccumulator whenever the paged source reports new counts.
    /// </summary>
    public class TerrainLensRangeTests
    {
        /// <summary>The item list answering each kind with the items of that kind given here.</summary>
        public class Items : DispatchProxy
        {
            internal object[] All = Array.Empty<object>();

            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                Type kind = targetMethod.GetGenericArguments()[0];
                Array typed = Array.CreateInstance(kind, All.Count(kind.IsInstanceOfType));
                Array.Copy(All.Where(kind.IsInstanceOfType).ToArray(), typed, typed.Length);
                return typed;
            }
        }

        [Fact]
        public void AutomaticRangeRunsFromTheLowestToTheHighestGridHeight()
        {
            IElevationGrid grid = Fake<IElevationGrid>.Make(("GetMinimum2", a => 12.5), ("GetMaximum2", a => 40.0), ("GetAverage", a => 20.0));
            var opened = new List<string>();
            ICoordinateSystemFactory2 factory = Fake<ICoordinateSystemFactory2>.Make(("CreateCoordinateSystem", a => { opened.Add((string)a[0]); return grid; }));
            IScalableItem elevation = null;
            elevation = Fake<IScalableItem>.Make(
                ("GetValidatedFileFlag", a => true),
                ("GetValidatedFileText", a => "dem.tif"),
                ("Attach", a => { ((RenderBase)a[0]).ApplyInput(elevation); return null; }));
            IItemListProvider items = DispatchProxy.Create<IItemListProvider, Items>();
            ((Items)(object)items).All = new object[] { elevation };
            var counts = new Subject<IReadOnlyList<Tuple<Rectangle2, int>>>();
            var lens = (ITerrainLensSettings)new TerrainLensViewModel(
                Fake<IGraticuleStyle>.Make(), items, factory,
                Fake<IPagedSource>.Make(("ObserveCounts", a => counts)),
                Fake<IDocumentModel>.Make(), Fake<IFlushable>.Make());
            var low = new List<double>();
            var high = new List<double>();
            // The lens's minimum and maximum range streams (their interface names are as written).
            lens.OpacityChanges().Subscribe(low.Add);
            lens.ScaleChanges().Subscribe(high.Add);

            counts.OnNext(new List<Tuple<Rectangle2, int>>());

            Assert.Equal(new[] { "dem.tif" }, opened);
            Assert.Equal(12.5, low.Single(), 6);
            Assert.Equal(40.0, high.Single(), 6);
        }
    }
}
