using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Domain.Property;
using DorveTo.Core.Common.Facade;
using Xunit;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;

namespace DorveTo.Tests.ModelB
{
    /// <summary>
    /// The item visitors, builders and painters under the map: a group carried into the scene, an
    /// image layer painted into the map grid, a selected point highlighted, labels rewritten on a
    /// change of units, a cut/fill map's read order, points extracted from a line, and the hull of
    /// the visible selection.
    /// </summary>
    public class MapItemVisitorTests
    {
        private static readonly Color Unset = Color.FromRgb(1, 2, 3);
        private static readonly Color Red = Color.FromRgb(200, 0, 0);
        private static readonly Color NoData = Color.FromRgb(0, 0, 0);

        [Fact]
        public void GroupGoesIntoTheSceneWithItsHole()
        {
            // Origin (100, 200, 10) and scale 0.5 into the scene.
            var bounds = Stub<IBoundsProvider>.Create(
                ("GetPatternA", _ => new Vector33(100d, 200d, 10d)),
                ("GetPatternC", _ => new Vector33(0.5d, 0.5d, 2d)));
            IValueConverter2 transformer = new GeometryTransformer(bounds);
            var group = SurveyItemFactory.CreateItemGroup(
                Square(100d, 200d, 40d), new[] { Square(110d, 210d, 10d) });

            var scene = transformer.ConvertPoints(group);

            Assert.Equal(Square(0d, 0d, 20d).ToList(), scene.GetPrimary().ToList());
            Assert.Equal(Square(5d, 5d, 5d).ToList(), Assert.Single(scene.GetItems()).ToList());
        }

        [Fact]
        public void ImageLayerPaintsItsPixelsInsideTheClipWhereTheyHoldData()
        {
            // Column 0 is outside the raster, (1, 1) is within the no-data tolerance, and the clip
            // polygon leaves out column 2.
            var pixels = new Color[3, 3];
            for (int row = 0; row < 3; row++)
            {
                pixels[row, 0] = Color.FromArgb(0, 0, 0, 0);
                pixels[row, 1] = Red;
                pixels[row, 2] = Red;
            }
            pixels[1, 1] = Color.FromRgb(4, 4, 4);
            var grid = Grid(3, 3);

            Attach(pixels, 0f, grid);

            var colors = grid.GetColors();
            Assert.Equal(new[] { Unset, Red, Unset }, Row(colors, 0));
            Assert.Equal(new[] { Unset, Unset, Unset }, Row(colors, 1));
            Assert.Equal(new[] { Unset, Red, Unset }, Row(colors, 2));
            Assert.Equal(9 - 2, grid.GetPointCount());
        }

        [Fact]
        public void TransparentImageLayerBlendsWithWhatLiesBelow()
        {
            var pixels = new Color[3, 3];
            for (int row = 0; row < 3; row++)
            {
                for (int column = 0; column < 3; column++)
                {
                    pixels[row, column] = Red;
                }
            }
            var grid = Grid(3, 3);

            Attach(pixels, 0.25f, grid);

            // The cell keeps its colour until the layers below are known; its transform blends.
            Assert.Equal(Unset, grid.GetColors()[0, 1]);
            var below = Color.FromRgb(0, 0, 200);
            Assert.Equal(ColorFacade.Lerp(below, Red, 0.25f), grid.GetTransforms()[0, 1](below));
            Assert.Null(grid.GetTransforms()[0, 2]);
        }

        [Fact]
        public void HighlightingASelectedPointLocksItsDrawnMarker()
        {
            var locked = new List<(object Item, bool Value)>();
            var writer = Stub<IStyleWriter2>.Create(("SetLocked", args =>
            {
                locked.Add((args[0], (bool)args[1]));
                return null;
            }));
            var marker = Stub<IVisibleItem3>.Create();
            var point = new PointSymbolItem(new ItemProperty<Vector32>(PropertyType.Location, new Vector32(1d, 2d, 3d)));
            point.SetContext(new SourceWrapper(marker, false, point.GetLocation()));

            ((IPropertyProvider)point).Accept(new ReformatVisitor(new ObjectVisibilityHandler(writer), Stub<IObjectSource>.Create(), null, true));

            var call = Assert.Single(locked);
            Assert.Same(marker, call.Item);
            Assert.True(call.Value);
        }

        [Fact]
        public async Task ChangingTheUnitsRewritesTheLabelsOfEveryItem()
        {
            var tracker = new UnitSetTracker(Stub<IDocumentModel>.Create());
            var items = new[] { Stub<IPropertyProvider>.Create(), Stub<IPropertyProvider>.Create() };
            var rewritten = new List<(IPropertyProvider Item, UnitSet? To)>();
            var converter = Stub<IUnitConverter>.Create(("ApplyUnitsTo", args =>
            {
                rewritten.Add(((IPropertyProvider)args[2], (UnitSet?)args[1]));
                return null;
            }));
            var query = Stub<ICollectionQuery>.Create(("GetAllItems", _ => items));
            new AnnotationSynchronizer(tracker, Stub<IObservableList>.Create(), Stub<IDrawingStateSource>.Create(), tracker,
                Stub<IItemResolver2>.Create(), Stub<IPagedSource>.Create(), Stub<IProgressDialogService>.Create(),
                Stub<IStyleWriter>.Create(), converter, query);

            await ((IUnitSettings)new MeasurementUnitSetBinder(tracker, tracker)).SetMeasurementSystem(MeasurementSystem.Metric);

            Assert.Equal(items, rewritten.Select(call => call.Item));
            Assert.All(rewritten, call => Assert.Equal(LengthUnit.Meter, call.To.Value.LengthUnit));
        }

        [Fact]
        public void ReadOrderOfACutFillMapCountsAsAChangeOnlyAgainstAReference()
        {
            var withReference = CutFill(readOrder: 2, referenceState: 1);
            var withoutReference = CutFill(readOrder: 2, referenceState: null);

            var visitor = new ItemVisitor(5);
            ((IPropertyProvider)withReference).Accept(visitor);
            Assert.Equal(2, visitor.GetCurrentReadOrder());
            Assert.True(visitor.GetChanged());
            ((IPropertyProvider)withoutReference).Accept(visitor);
            Assert.False(visitor.GetChanged());

            Assert.Equal(5, withReference.GetReadOrder());
            Assert.Equal(5, withoutReference.GetReadOrder());
        }

        [Fact]
        public async Task ExtractingPointsMakesOneDefaultPointPerVertexOfALine()
        {
            IStyledItem line = null;
            line = Stub<IStyledItem>.Create(
                ("GetStyle", _ => new ItemList(new[] { new Vector32(0d, 0d, 1d), new Vector32(5d, 0d, 2d), new Vector32(5d, 5d, 3d) })),
                ("GetName", _ => "Road"),
                ("GetOrder", _ => (int?)4),
                ("Accept", args => { ((ItemVisitor2)args[0]).Visit(line); return null; }));
            var created = new List<object[]>();
            var factory = Stub<IItemFactory>.Create(("CreatePointStyle", args => { created.Add(args); return null; }));
            var defaults = Stub<DefaultStyles>.Create(("get_PointSymbolColor", _ => Red));
            IMoveCommands commands = new SectionExporter(Stub<IUnitSettings2>.Create(), Stub<DrawingStyle>.Create(), Stub<IConverterFactory>.Create(),
                Stub<IListSelection>.Create(("GetSelectedCount", _ => 2)), Stub<IFileDialogService>.Create(), Stub<IObservableList>.Create(), factory,
                Stub<IStyleWriter>.Create(), Stub<IItemCollection3>.Create(("GetBaseItems", _ => new IPropertyProvider[] { line })),
                defaults, Stub<IPagedSource>.Create(), Stub<IEventStreamProvider>.Create(("GetIndex", _ => 7)));

            await commands.ResetMove();

            Assert.Equal(new[] { 1d, 2d, 3d }, created.Select(args => ((Vector32)args[5]).Z));
            Assert.All(created, args =>
            {
                Assert.Equal(new object[] { "Road", 4, 2, 7, true }, args.Take(5));
                Assert.Equal(Red, args[8]);
            });
        }

        [Fact]
        public void HullOfTheVisibleSelectionTakesTheSelectedPointsOfASymbol()
        {
            var line = Stub<IStyledItem>.Create(
                ("get_IsVisible", _ => true),
                ("GetStyle", _ => new ItemList(new[] { new Vector32(0d, 0d, 0d), new Vector32(10d, 0d, 0d), new Vector32(10d, 10d, 0d) })));
            var symbol = Stub<IPointSymbol>.Create(
                ("get_IsVisible", _ => true),
                ("GetLayers", _ => new[] { new Vector32(50d, 50d, 0d) }));
            var marker = Stub<IPlottedItem>.Create(("GetGeometry", _ => new Vector32(0d, 10d, 0d)));
            var hidden = Stub<IStyledItem>.Create(("GetStyle", _ => new ItemList(new[] { new Vector32(100d, 100d, 0d) })));
            var selection = new ITreeNode[] { new ItemSelection(line, null), new ItemSelection(symbol, new IFlagProvider2[] { marker }), new ItemSelection(hidden, null) };
            IAsyncSolver solver = new SelectionBuilder(Stub<IDataProvider>.Create(), Stub<IItemCollection3>.Create(("GetItems", _ => selection)));

            var ring = solver.GetSecondaryResult();

            var places = ring.Select(p => (p.X, p.Y)).Distinct().OrderBy(p => p).ToList();
            Assert.Equal(new[] { (0d, 0d), (0d, 10d), (10d, 0d), (10d, 10d) }, places);
        }

        private static CutFillStyleSettings CutFill(int readOrder, int? referenceState)
        {
            return new CutFillStyleSettings(
                new ItemProperty<int>(PropertyType.ReadOrder, readOrder),
                new ItemProperty<int?>(PropertyType.ReferenceStateId, referenceState));
        }

        private static ReadOnlyPointList Square(double x, double y, double size)
        {
            return GeometryExtensions5.BuildPolygon(new[]
            {
                new Point2D(x, y), new Point2D(x + size, y), new Point2D(x + size, y + size), new Point2D(x, y + size),
            });
        }

        /// <summary>
        /// A grid over 0..2 in both directions, every cell unset; its cells sit at 0, 1 and 2.
        /// </summary>
        private static SurveyGrid Grid(int rows, int columns)
        {
            var colors = new Color[rows, columns];
            for (int row = 0; row < rows; row++)
            {
                for (int column = 0; column < columns; column++)
                {
                    colors[row, column] = Unset;
                }
            }

            return new SurveyGrid(colors, new System.Func<Color, Color>[rows, columns], Unset, Color.FromRgb(9, 9, 9),
                new Rectangle2(0d, 0d, 2d, 2d), default(CoordinateSystemAxisX), default(CoordinateSystemAxisY));
        }

        /// <summary>
        /// The image layer clipped to x up to 1.5, with a no-data tolerance of 5 around black.
        /// </summary>
        private static void Attach(Color[,] pixels, float transparency, SurveyGrid grid)
        {
            var raster = Stub<IRasterSource>.Create(("ReadPixels", _ => pixels));
            var clip = new SpatialBucketIndex(GeometryExtensions5.BuildPolygon(new[]
            {
                new Point2D(-1d, -1d), new Point2D(1.5d, -1d), new Point2D(1.5d, 3d), new Point2D(-1d, 3d),
            }));
            IDisposableSubscription layer = new MarkerElement(raster, transparency, NoData, 5, clip);
            layer.Attach(grid);
        }

        private static Color[] Row(Color[,] colors, int row)
        {
            return Enumerable.Range(0, colors.GetLength(1)).Select(column => colors[row, column]).ToArray();
        }
    }
}
