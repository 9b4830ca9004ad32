/*
 * Adds offset terrain modifier items to the document in one of two ways: one item per stroke from
 * the data provider, or a single item covering the document's option extents. Both paths log under
 * rendering categories, convert the offset to core units and pass it to
 * itemFactory.CreateDocumentModel along with the selection count, the event stream index, a
 * polygon and the missing count. All work runs synchronously, and each method returns an already
 * completed task.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Project;

namespace DorveTo.Lib.Rendering.DrawTasks
{
    internal sealed class TerrainModifierSync : IScaleAnimator
    {
        private readonly IUnitSettings2 unitSettings;
        private readonly IListSelection listSelection;
        private readonly IProjectItemNamer itemNamer;
        private readonly IItemFactory itemFactory;
        private readonly IDataProvider dataProvider;
        private readonly IStatisticsProvider statisticsProvider;
        private readonly IDocumentModel documentModel;
        private readonly IEventStreamProvider eventStreamProvider;
        private readonly IObservableList observableList;
        public TerrainModifierSync(IUnitSettings2 unitSettings, IListSelection listSelection, IProjectItemNamer itemNamer, IItemFactory itemFactory, IDataProvider dataProvider, IStatisticsProvider statisticsProvider, IDocumentModel documentModel, IEventStreamProvider eventStreamProvider, IObservableList observableList)
        {
            this.unitSettings = unitSettings;
            this.listSelection = listSelection;
            this.itemNamer = itemNamer;
            this.itemFactory = itemFactory;
            this.dataProvider = dataProvider;
            this.statisticsProvider = statisticsProvider;
            this.documentModel = documentModel;
            this.eventStreamProvider = eventStreamProvider;
            this.observableList = observableList;
        }


        System.Threading.Tasks.Task IScaleAnimator.OffsetTerrainAsync(double offset)
        {
            // The per-stroke path returns without creating anything when the offset is zero.
            return this.CreateStrokeModifiers(offset);
        }

        System.Threading.Tasks.Task IScaleAnimator.CreateExtentModifierAsync(
          double offset)
        {
            // Unlike the stroke path, this path does not check for a zero offset, so it always
            // creates one item.
            return this.CreateExtentModifier(offset);
        }

        /// <summary>
        /// Corners go in the order (MinX,MinY), (MinX,MaxY), (MaxX,MaxY), (MaxX,MinY). For example,
        /// X from 0 to 10 and Y from 0 to 5 gives (0,0), (0,5), (10,5), (10,0).
        /// </summary>
        private ReadOnlyPointList BuildExtentPolygon()
        {
            return GeometryExtensions5.BuildPolygon(new Point2D[4]
            {
        new Point2D(documentModel.GetOptions().GetMinX(), documentModel.GetOptions().GetMinY()),
        new Point2D(documentModel.GetOptions().GetMinX(), documentModel.GetOptions().GetMaxY()),
        new Point2D(documentModel.GetOptions().GetMaxX(), documentModel.GetOptions().GetMaxY()),
        new Point2D(documentModel.GetOptions().GetMaxX(), documentModel.GetOptions().GetMinY())
            });
        }

        private Task CreateStrokeModifiers(double offset)
        {
            ResourceLoader.CreateReader().Write(ResourceLoader.GetResourceStream(), ",9e;s-RONo", new object[] { LogCategory2.Rendering, LogCategory2.DrawTasks, LogCategory2.TerrainModifiers, StringResolver.ResolveString(-1973154911) });
            if (offset == 0.0)
                return Task.CompletedTask;
            // The offset is converted once, and every stroke's item receives the same converted
            // value.
            double num = this.unitSettings.LengthToCore(offset);
            // Materialising the strokes into a list lets Any and the foreach loop share one
            // enumeration of the provider's result.
            List<IStrokeStyleProvider> list = Enumerable.ToList<IStrokeStyleProvider>((IEnumerable<IStrokeStyleProvider>)this.dataProvider.GetPoints2());
            if (!list.Any())
                return Task.CompletedTask;
            // Every item is created inside one DeferChanges scope, and the using block disposes
            // that scope even if a creation throws.
            using (this.observableList.DeferChanges())
            {
                foreach (IStrokeStyleProvider stroke in list)
                {
                    // The missing count is read again for each stroke, so every item gets the
                    // value current when it is created.
                    int num2 = this.statisticsProvider.GetMissingCount();
                    // The name and order come from the stroke itself, and the polygon comes from
                    // its stroke style.
                    this.itemFactory.CreateDocumentModel(stroke.GetName(), stroke.GetOrder(), this.listSelection.GetSelectedCount(), this.eventStreamProvider.GetIndex(), true, GeometryExtensions5.ToPolygon(stroke.GetStrokeStyle()), num2, num);
                }
            }
            return Task.CompletedTask;
        }

        private Task CreateExtentModifier(double offset)
        {
            ResourceLoader.CreateReader().Write(ResourceLoader.GetResourceStream(), ",9e;s-RONo", new object[] { LogCategory2.Rendering, LogCategory2.DrawTasks, LogCategory2.TerrainModifiers, StringResolver.ResolveString(-1973154984) });
            double num1 = this.unitSettings.LengthToCore(offset);
            string name = this.itemNamer.GetTypeName(ProjectItemType.OffsetTerrainModifier);
            // The order is nullable and is passed to the factory unchanged.
            int? defaultClipPathIndex = this.itemNamer.GetTypeOrder(ProjectItemType.OffsetTerrainModifier);
            int minSurveyNumber = this.statisticsProvider.GetMissingCount();
            // Only one item is created here, so no DeferChanges scope is opened.
            this.itemFactory.CreateDocumentModel(name, defaultClipPathIndex, this.listSelection.GetSelectedCount(), this.eventStreamProvider.GetIndex(), true, this.BuildExtentPolygon(), minSurveyNumber, num1);
            return Task.CompletedTask;
        }
    }
}
