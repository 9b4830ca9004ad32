/*
 * When started, builds one Tin terrain modifier per line from the data provider; with no lines it
 * returns the name checker's rename task for the operation description instead. All modifiers
 * share one event-stream index and are created inside a deferral scope on the observable list.
 */
using System.Linq;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Surface;
using DorveTo.Core.Resources.L10N.Biz;

internal sealed class TerrainModificationJob : IAsyncStarter
{
 private readonly IListSelection listSelection;
 private readonly IProjectItemNamer projectItemNamer;
 private readonly IAsyncNameChecker nameChecker;
 private readonly IObservableList observableList;
 private readonly IItemFactory itemFactory;
 private readonly IDataProvider dataProvider;
 private readonly IStatisticsProvider statisticsProvider;
 private readonly IEventStreamProvider eventStreamProvider;
 public TerrainModificationJob(IListSelection listSelection,
 IProjectItemNamer projectItemNamer,
 IAsyncNameChecker nameChecker,
 IObservableList observableList,
 IItemFactory itemFactory,
 IDataProvider dataProvider,
 IStatisticsProvider statisticsProvider,
 IEventStreamProvider eventStreamProvider)
 {
  this.listSelection = listSelection;
  this.projectItemNamer = projectItemNamer;
  this.nameChecker = nameChecker;
  this.observableList = observableList;
  this.itemFactory = itemFactory;
  this.dataProvider = dataProvider;
  this.statisticsProvider = statisticsProvider;
  this.eventStreamProvider = eventStreamProvider;
 }

 Task IAsyncStarter.StartAsync()
 {
  var lines = dataProvider.GetLines();
  // An empty line set creates no modifiers.
  if (!lines.Any())
   return nameChecker.RenameAsync(VolumeOperationsResources.TerrainModificationOperationDescription);
  var index = eventStreamProvider.GetIndex();
  // The deferral handle is disposed when the loop ends, even if a creation throws.
  using (observableList.DeferChanges())
  {
   foreach (var line in lines)
   {
    // Read again for each line, so each modifier gets the count current at its creation.
    var missingCount = statisticsProvider.GetMissingCount();
    itemFactory.CreateTerrainModifier(line.GetName(), line.GetOrder(), listSelection.GetSelectedCount(), index, true, line.Tin, missingCount, TinTerrainModifierType.Replace);
   }
  }
  // All creation runs synchronously, so an already completed task is returned.
  return Task.CompletedTask;
 }
}
