/*
 * Lets the user click inside a cut/fill map item and turns the contour region under that point
 * into a new cut/fill map label. A scheduled click runs ExtractAt, which rebuilds the cut and fill
 * contours when they are stale and then hands the clicked point to ExtractArea. ExtractArea reads
 * the surface-minus-base difference at the point, picks the matching contour set and creates the
 * label from that region's statistics. Change subscriptions mark the contours stale or leave
 * drawing, and a critical-section flag lets only one extraction run at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Input;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Domain.Project;
using DorveTo.Core.Common.Domain.Property;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.Common.Toolkit.Observable;
using DorveTo.Core.Resources.L10N.Common;

internal sealed class CutFillExtractionTask : SurveyMapViewModelBase
{
  /// <summary>
  /// Serves both as the point limit passed to the contour builder and as the largest region
  /// ExtractArea will accept.
  /// </summary>
  private const int MaxContourPoints = 5000;

  private readonly IListSelection listSelection;
  private readonly IGeometryTransformer geometryTransformer;
  private readonly IUnitSettings2 unitSettings;
  private readonly IItemResolver2 itemResolver;
  private readonly DrawingStyle drawingStyle;
  private readonly IFileDialogService fileDialogService;
  private readonly IProjectItemNamer projectItemNamer;
  private readonly IObservableList observableList;
  private readonly IProgressDialogService progressDialogService;
  private readonly IItemFactory itemFactory;
  private readonly IStatisticsProvider statisticsProvider;
  private readonly IPagedSource pagedSource;
  private readonly IEventStreamProvider eventStreamProvider;
  private readonly IFileDownloader fileDownloader;
  private readonly ICompositeItem compositeItem;
  private readonly ISelectionState selectionState;
  /// <summary>
  /// Number of labels created since listening started or since the last report in
  /// ResetDrawingState.
  /// </summary>
  private int drawnCount;
  /// <summary>
  /// Start time and duration of the most recent contour rebuild; they change only when contours are
  /// rebuilt, not on every extraction.
  /// </summary>
  private DateTime startTime;
  private TimeSpan timeSpan;
  /// <summary>
  /// TryStartExtraction only proceeds while this is open, and ExtractAt keeps it closed for its
  /// whole run, so a click arriving during an extraction is ignored.
  /// </summary>
  private readonly CriticalSectionFlag criticalSectionFlag = new CriticalSectionFlag(true);
  /// <summary>
  /// Starts true so the first extraction builds contours; set back to true by changes that touch
  /// the outline area or the thresholds.
  /// </summary>
  private bool contoursOutdated = true;
  /// <summary>
  /// When both thresholds are equal, UpdateContours makes both fields refer to the same list.
  /// </summary>
  private IReadOnlyList<ReadOnlyPointList> upperContours = new List<ReadOnlyPointList>();
  private IReadOnlyList<ReadOnlyPointList> lowerContours = new List<ReadOnlyPointList>();

  public CutFillExtractionTask(
    IListSelection listSelection,
    IServiceLocator serviceLocator,
    IGeometryTransformer geometryTransformer,
    IUnitSettings2 unitSettings,
    IItemResolver2 itemResolver,
    DrawingStyle drawingStyle,
    IFileDialogService fileDialogService,
    IProjectItemNamer projectItemNamer,
    IObservableList observableList,
    IProgressDialogService progressDialogService,
    IItemFactory itemFactory,
    IStatisticsProvider statisticsProvider,
    IPagedSource pagedSource,
    IEventStreamProvider eventStreamProvider,
    IFileDownloader fileDownloader,
    ICompositeItem compositeItem)
    : base(serviceLocator)
  {
    this.listSelection = listSelection;
    this.geometryTransformer = geometryTransformer;
    this.unitSettings = unitSettings;
    this.itemResolver = itemResolver;
    this.drawingStyle = drawingStyle;
    this.fileDialogService = fileDialogService;
    this.projectItemNamer = projectItemNamer;
    this.observableList = observableList;
    this.progressDialogService = progressDialogService;
    this.itemFactory = itemFactory;
    this.statisticsProvider = statisticsProvider;
    this.pagedSource = pagedSource;
    this.eventStreamProvider = eventStreamProvider;
    this.fileDownloader = fileDownloader;
    this.compositeItem = compositeItem;
    this.selectionState = serviceLocator.GetReader();
    // A value on the converter's FailedStream triggers an extraction attempt at the currently
    // selected point.
    IObservableSubscription subscription = new ObservableSubscription<ObservableBoolean>(serviceLocator.GetConverter().FailedStream(), new Action<ObservableBoolean>(this.OnCommandChanged));
    subscriptions.Add(subscription);
    subscriptions.Add(new ObservableSubscription<IReadOnlyList<IPayloadReceiver>>(observableList.ObserveChanges(), new Action<IReadOnlyList<IPayloadReceiver>>(this.OnItemsChanged)));
    // Any item change reported by the mapper leaves drawing mode.
    subscriptions.Add(new ObservableSubscription<IEnumerable<ITreeNode>>(serviceLocator.GetMapper().GetItemChanges(), (Action<IEnumerable<ITreeNode>>) (nodes =>
    {
      ExitDrawing();
    })));
    subscriptions.Add(new ObservableSubscription<IReadOnlyList<Tuple<Rectangle2, int>>>(this.pagedSource.ObserveCounts(), new Action<IReadOnlyList<Tuple<Rectangle2, int>>>(this.OnCountsChanged)));
  }

  protected override bool IsGroupingEnabled()
  {
    return false;
  }

  protected override bool ShouldClearSelection()
  {
    return false;
  }

  protected override bool CanPublishSelection()
  {
    return false;
  }

  protected override bool GetInitialSelection()
  {
    return false;
  }

  protected override bool CanUpdateSelectionGroup()
  {
    return false;
  }

  protected override bool IsSnappingEnabled()
  {
    return false;
  }

  protected override bool GetDefaultInputState()
  {
    return true;
  }

  protected override bool GetCurrentInputState()
  {
    return true;
  }

  protected override bool CanCopyLabels()
  {
    return false;
  }

  /// <summary>
  /// Returns two style entries.
  /// </summary>
  protected override LogCategory2[] CreateStyleEntries()
  {
    return new LogCategory2[2]
    {
      LogCategory2.Abm,
      LogCategory2.Crss
    };
  }

  protected override void OnListeningStarted()
  {
    this.drawnCount = 0;
  }

  protected override void ResetDrawingState()
  {
    // A report is sent only if at least one label was drawn, and the counter is reset afterwards
    // so the same labels are not reported twice.
    if (this.drawnCount > 0)
    {
      double totalMilliseconds = this.timeSpan.TotalMilliseconds;
      List<IReportEntry> entries = new List<IReportEntry>();
      MetricEntry<int> countEntry = new MetricEntry<int>();
      countEntry.Name = StringResolver.ResolveString(-1973149882);
      countEntry.SetValue(this.drawnCount);
      entries.Add(countEntry);
      MetricEntry<double> timeEntry = new MetricEntry<double>();
      timeEntry.Name = StringResolver.ResolveString(-1973149861);
      timeEntry.SetValue(totalMilliseconds);
      entries.Add(timeEntry);
      // Passes the drawn count and the last contour rebuild time in milliseconds, together with
      // that rebuild's start time, to HostBridge.BeginSession.
      HostBridge.BeginSession(StringResolver.ResolveString(-1973149939), string.Empty, ApplicationInfo.Application, this.startTime, entries, false);
      this.drawnCount = 0;
    }
  }

  protected override ToolKind GetPageKey()
  {
    return ToolKind.CutFillMap;
  }

  protected override void OnExitDrawingMode()
  {
  }

  protected override InputMode ReadInputMode()
  {
    return InputMode.ExtractCutFillArea;
  }

  protected override ProjectItemType? ReadProjectItemType()
  {
    return new ProjectItemType?(ProjectItemType.CutFillMap);
  }

  private void OnCountsChanged(IReadOnlyList<Tuple<Rectangle2, int>> changes)
  {
    // Only count changes whose rectangle overlaps this item's outline make the contours stale;
    // changes elsewhere keep the cached contours.
    if (changes.Any(change => GeometryExtensions.Overlaps(change.Item1, GeometryExtensions5.ToShape(this.compositeItem.GetOutline()))))
      this.contoursOutdated = true;
  }

  private void OnItemsChanged(IReadOnlyList<IPayloadReceiver> items)
  {
    // Keeps only property changes whose item context is this tool's own composite item.
    List<IPropertyDescriptor> changed = items.OfType<IPropertyDescriptor>().Where(this.IsOwnProperty).ToList();
    // A visibility change ends drawing and takes priority, so threshold changes in the same batch
    // are not also recorded.
    if (changed.Any(property => property.GetPropertyType() == PropertyType.IsVisible))
    {
      ExitDrawing();
      return;
    }
    if (changed.Any(property => property.GetPropertyType() == PropertyType.MinCutDifference || property.GetPropertyType() == PropertyType.MinFillDifference))
      this.contoursOutdated = true;
  }

  private void TryStartExtraction()
  {
    if (!this.criticalSectionFlag.IsOpen())
      return;
    // Nothing is scheduled when no point is selected.
    Vector32? clickedPoint = this.selectionState.GetSelectedKfl();
    if (!clickedPoint.HasValue)
      return;
    // The extraction is posted to the scheduler rather than run inline; the flag closes only once
    // ExtractAt starts.
    SchedulerBridge.PostTaskFunc(() => this.ExtractAt(GeometryHelper.ToPoint2D(clickedPoint.Value)));
  }

  private async Task ExtractAt(Point2D point)
  {
    using (this.criticalSectionFlag.CloseScope())
    {
      // Clicks outside the item's outline, or with no composite item, end here and no progress
      // dialog is shown.
      if (this.compositeItem == null || !GeometryExtensions5.ContainsPoint(this.compositeItem.GetOutline(), point))
        return;
      try
      {
        using (IProgressReporter progress = await this.progressDialogService.LoadAdditionalContent(StringResources.ExtractingCutFillArea, StringResources.CancelingDots))
        {
          Func<double, Task> reporter = progress.OnStartAsync();
          // Progress is split: a rebuild uses 0–70% and extraction the remaining 30%. For example,
          // half of the rebuild reports 0.35 and half of the extraction reports 0.7 + 0.5 × 0.3 =
          // 0.85. Without a rebuild, extraction uses the full range.
          if (this.contoursOutdated)
          {
            this.startTime = DateTime.UtcNow;
            await this.UpdateContours(toBeReported => progress.OnStartAsync()(toBeReported * 0.7));
            this.timeSpan = DateTime.UtcNow - this.startTime;
            reporter = toBeReported => progress.OnStartAsync()(0.7 + toBeReported * (1.0 - 0.7));
          }
          await this.ExtractArea(point, reporter);
        }
      }
      catch (OperationCanceledException)
      {
      }
    }
  }

  private async Task ExtractArea(Point2D point, Func<double, Task> reporter)
  {
    IMeasurementSource surfaceSource;
    // Uses the item's own surface when it has one, otherwise the paged source item for its
    // reference state id.
    if (this.compositeItem.HasSurface())
      surfaceSource = this.itemResolver.Resolve(this.compositeItem.GetSurface());
    else
      surfaceSource = this.pagedSource.GetItemAt(this.compositeItem.GetReferenceStateId().Value, 100);
    IMeasurementSource baseSource = this.pagedSource.GetItemAt(null, 100);
    // The merged source gives a signed difference between the base source and the surface source
    // at any point.
    using (IMeasurementSource difference = this.itemResolver.Merge(baseSource, surfaceSource, null))
    {
      double value = difference.ComputeValue(point);
      IReadOnlyList<ReadOnlyPointList> contours;
      // Positive values use the minimum fill difference and upper contours; zero and negative values use the
      // lower threshold and lower contours. A value that does not pass its threshold has no
      // region, so nothing is added.
      if (value > 0.0)
      {
        if (value < this.compositeItem.GetMinFillDifference())
          return;
        contours = this.upperContours;
      }
      else
      {
        if (value > this.compositeItem.GetMinCutDifference())
          return;
        contours = this.lowerContours;
      }
      // Uses the first contour in the chosen set that contains the point; if none does, nothing is
      // created.
      ReadOnlyPointList area = null;
      foreach (ReadOnlyPointList contour in contours)
      {
        if (GeometryExtensions5.ContainsPoint(contour, point))
        {
          area = contour;
          break;
        }
      }
      if (area == null)
        return;
      // Oversized regions are logged with their point count and the limit, and a warning message
      // and caption are shown through fileDialogService.RenameAsync instead of creating a label.
      if (area.Count > MaxContourPoints)
      {
        ExceptionReporter.LogException(new Exception(string.Format(StringResolver.ResolveString(-1973149705), area.Count, MaxContourPoints)), false);
        await this.fileDialogService.RenameAsync(MessageResources.ExtractCutFillArea_WarningMessage, MessageResources.ExtractCutFillArea_WarningCaption);
        return;
      }
      // The region's points are mapped through the base source; if no ring can be built from them,
      // extraction stops.
      if (GeometryExtensions5.BuildRing(area.Select(areaPoint => baseSource.GetCoordinateWithValue(areaPoint))) == null)
        return;
      // Statistics for the region come from fileDownloader.DownloadFile, which gets the 30% share
      // of progress after a rebuild.
      SampleStatistics statistics = await this.fileDownloader.DownloadFile(area, difference, reporter);
      MeasurementRecord2 record = new MeasurementRecord2(this.eventStreamProvider.GetIndex(), this.compositeItem.GetReferenceStateId(), statistics.GetTolerance(), statistics.GetMinimum(), this.compositeItem.GetMinCutDifference(), statistics.GetAverage(), this.compositeItem.GetMinFillDifference(), statistics.GetScale(), false, Guid.NewGuid());
      // The color ranges come from the new record: lowerRange is the smaller of |Z| and height,
      // upperRange the larger of |width| and depth. Cut colors get the negated ranges and fill
      // colors the positive ones.
      double lowerRange = Math.Min(Math.Abs(record.GetZ()), record.GetHeight());
      double upperRange = Math.Max(Math.Abs(record.GetWidth()), record.GetDepth());
      Surface2 clippedSurface = null;
      // Only items with a surface get a surface clipped to the region; otherwise null is passed.
      if (this.compositeItem.HasSurface())
        clippedSurface = MeshExtensions.SliceByPolygon(this.compositeItem.GetSurface(), area);
      // Changes to the observable list are deferred while the new label is created and the drawn
      // counter is bumped.
      using (this.observableList.DeferChanges())
      {
        string typeName = this.projectItemNamer.GetTypeName(ProjectItemType.CutFillMap);
        int? typeOrder = this.projectItemNamer.GetTypeOrder(ProjectItemType.CutFillMap);
        this.itemFactory.CreateContourLabel(typeName, typeOrder, this.listSelection.GetSelectedCount(), this.eventStreamProvider.GetIndex(), true, this.statisticsProvider.GetDistinctCount(), area, (float)this.compositeItem.GetTransparency(), this.compositeItem.GetMinCutColor(), this.compositeItem.GetMaxCutColor(), -lowerRange, -upperRange, this.compositeItem.GetMinFillColor(), this.compositeItem.GetMaxFillColor(), lowerRange, upperRange, new List<MeasurementRecord2> { record }, false, false, false, this.compositeItem.GetReferenceStateId(), clippedSurface, null, null, this.compositeItem.GetSpotHeightSpacing());
        this.drawnCount = this.drawnCount + 1;
      }
    }
  }

  private async Task UpdateContours(Func<double, Task> reporter)
  {
    // The contour interval is 0.25 m, converted to the user's length unit when a unit set exists.
    // For example, in feet it becomes about 0.82, while the 0.2 m vertical offset below uses the
    // default unit set.
    double interval = 0.25;
    UnitSet? unitSet = this.unitSettings.GetUnitSet2();
    if (unitSet.HasValue)
      interval = MeasurementSystemHelper.ConvertTo(LengthUnit.Meter, unitSet.Value.LengthUnit, 0.25);
    IMeasurementSource surfaceSource;
    if (this.compositeItem.HasSurface())
    {
      UnitSet currentUnitSet = this.unitSettings.GetUnitSetOrDefault();
      double verticalOffset = MeasurementSystemHelper.ConvertTo(LengthUnit.Meter, currentUnitSet.LengthUnit, 0.2);
      // The surface outline is pushed outward by six intervals (1.5 m at the metric default)
      // before contouring.
      double horizontalOffset = 6.0 * interval;
      Surface2 expandedSurface = this.ExpandSurface(this.compositeItem.GetSurface(), horizontalOffset, verticalOffset);
      surfaceSource = this.itemResolver.Resolve(expandedSurface);
    }
    else
    {
      surfaceSource = this.pagedSource.GetItemAt(this.compositeItem.GetReferenceStateId().Value, 100);
    }
    IMeasurementSource baseSource = this.pagedSource.GetItemAt(null, 100);
    using (IMeasurementSource difference = this.itemResolver.Merge(baseSource, surfaceSource, null))
    {
      // With different cut and fill thresholds, two contour passes run and each gets half of the
      // progress range. With equal thresholds, one pass gets the whole range and its result serves
      // both sets.
      bool separateThresholds = this.compositeItem.GetMinCutDifference() != this.compositeItem.GetMinFillDifference();
      Func<double, Task> firstReporter = reporter;
      if (separateThresholds)
        firstReporter = toBeReported => reporter(toBeReported * 0.5);
      // Smoothing is 0.7 of the interval, for example 0.175 m for a 0.25 m interval.
      double smoothing = interval * 0.7;
      this.lowerContours = await ContourBuilder2.LoadContoursAsync((float) this.compositeItem.GetMinCutDifference(), interval, smoothing, MaxContourPoints, this.compositeItem.GetOutline(), difference, firstReporter);
      if (separateThresholds)
        this.upperContours = await ContourBuilder2.LoadContoursAsync((float) this.compositeItem.GetMinFillDifference(), interval, smoothing, MaxContourPoints, this.compositeItem.GetOutline(), difference, toBeReported => reporter(0.5 + toBeReported * 0.5));
      else
        this.upperContours = this.lowerContours;
    }
    // Only reached after every pass finishes; a cancelled rebuild leaves the flag set, so the next
    // extraction rebuilds again.
    this.contoursOutdated = false;
  }

  private Surface2 ExpandSurface(Surface2 surface, double horizontalOffset, double verticalOffset)
  {
    // Traces the surface outline, offsets its leader by the given horizontal and vertical amounts,
    // and rebuilds a shape from the surface edges inside that enlarged outline with no extra
    // points.
    ItemSequence outline = this.geometryTransformer.Offset(MeshExtensions.TraceOutline(surface).GetLeader(), horizontalOffset, verticalOffset);
    return ContourBuilder.BuildShape(new List<Vector32>(), MeshExtensions.GetEdges(surface), outline, (IReadOnlyList<ItemSequence>) null);
  }

  private void OnCommandChanged(ObservableBoolean value)
  {
    this.TryStartExtraction();
  }

  private bool IsOwnProperty(IPropertyDescriptor property)
  {
    // Reference equality, so only properties belonging to this exact composite item count.
    return ReferenceEquals(property.GetItemContext(), this.compositeItem);
  }
}
