/*
 * Drives a map tool where each emission of a timed event source's failed stream tries to create a
 * TinTerrainModifier item of type Replace at the current map location and counts the outcome. The
 * constructor wires that stream to OnTriggered. OnListeningStarted stamps the session start and
 * zeroes the counters. ResetDrawingState reports the counts and elapsed time through HostBridge,
 * then zeroes them again. The remaining overrides fix the base class's switches, page key, input
 * mode and item type to constants.
 */
using System;
using System.Collections.Generic;
using DorveTo.Core.Common.Domain.Input;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Domain.Project;
using DorveTo.Core.Common.Domain.Surface;
using DorveTo.Core.Common.Toolkit.Observable;

internal sealed class TinTerrainRemoveInput : SurveyMapViewModelBase
{
    private readonly IListSelection listSelection;
    private readonly IGeometryTransformer geometryTransformer;
    private readonly IUnitSettings2 unitSettings;
    private readonly IProjectItemNamer projectItemNamer;
    private readonly IItemFactory itemFactory;
    private readonly IStatisticsProvider statisticsProvider;
    private readonly IPagedSource pagedSource;
    private readonly IEventStreamProvider eventStreamProvider;
    /// <summary>
    /// Per-session tallies of successful and failed creation attempts, zeroed by OnListeningStarted
    /// and again after each report.
    /// </summary>
    private int appliedCount;
    private int failedCount;
    /// <summary>
    /// UTC stamp set only in OnListeningStarted and used as the start time of each report.
    /// </summary>
    private DateTime sessionStart;

    public TinTerrainRemoveInput(
        IListSelection listSelection,
        IServiceLocator serviceLocator,
        IGeometryTransformer geometryTransformer,
        IUnitSettings2 unitSettings,
        ITimedEventSource timedEventSource,
        IProjectItemNamer projectItemNamer,
        IItemFactory itemFactory,
        IStatisticsProvider statisticsProvider,
        IPagedSource pagedSource,
        IEventStreamProvider eventStreamProvider)
        : base(serviceLocator)
    {
        this.listSelection = listSelection;
        this.geometryTransformer = geometryTransformer;
        this.unitSettings = unitSettings;
        this.projectItemNamer = projectItemNamer;
        this.itemFactory = itemFactory;
        this.statisticsProvider = statisticsProvider;
        this.pagedSource = pagedSource;
        this.eventStreamProvider = eventStreamProvider;

        // Every emission runs one creation attempt, and the boolean payload is ignored; the
        // subscription is kept in the inherited subscriptions collection.
        IObservableSubscription subscription = new ObservableSubscription<ObservableBoolean>(
            timedEventSource.FailedStream(),
            new Action<ObservableBoolean>(this.OnTriggered));
        subscriptions.Add(subscription);
    }

    /// <summary>
    /// From here through CanCopyLabels every override returns a constant, and only
    /// GetDefaultInputState and CanCopyLabels answer true.
    /// </summary>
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
        return false;
    }

    protected override bool CanCopyLabels()
    {
        return true;
    }

    protected override LogCategory2[] CreateStyleEntries()
    {
        return new[] { LogCategory2.Terrain, LogCategory2.Modifiers };
    }

    protected override void OnListeningStarted()
    {
        // Zeroing here discards attempts left over from an earlier period that was never reported,
        // so they are not counted into this one.
        this.sessionStart = DateTime.UtcNow;
        this.failedCount = 0;
        this.appliedCount = 0;
    }

    /// <summary>
    /// Reports the session only if at least one attempt happened, so an idle session sends nothing.
    /// Elapsed time runs from the last start (OnListeningStarted), in UTC, to now.
    /// </summary>
    protected override void ResetDrawingState()
    {
        if (this.failedCount > 0 || this.appliedCount > 0)
        {
            // Example: a start stamped 2.5 seconds before this line gives TotalMilliseconds of
            // 2500.0, which is sent as a double metric.
            TimeSpan elapsed = DateTime.UtcNow - this.sessionStart;
            double elapsedMilliseconds = elapsed.TotalMilliseconds;

            var entries = new List<IReportEntry>();

            // Three metrics are sent in this order: failed count, applied count, then duration,
            // each named from a StringResolver id.
            var failedEntry = new MetricEntry<int>();
            failedEntry.Name = StringResolver.ResolveString(-1973157671);
            failedEntry.SetValue(this.failedCount);
            entries.Add(failedEntry);

            var appliedEntry = new MetricEntry<int>();
            appliedEntry.Name = StringResolver.ResolveString(-1973157636);
            appliedEntry.SetValue(this.appliedCount);
            entries.Add(appliedEntry);

            var durationEntry = new MetricEntry<double>();
            durationEntry.Name = StringResolver.ResolveString(-1973042945);
            durationEntry.SetValue(elapsedMilliseconds);
            entries.Add(durationEntry);

            // The event name comes from another resolver id, and sessionStart is passed as the
            // session time, with an empty string and false as fixed arguments.
            HostBridge.BeginSession(
                StringResolver.ResolveString(-1973157743),
                string.Empty,
                ApplicationInfo.Application,
                this.sessionStart,
                entries,
                false);

            // Zeroing keeps the next report from counting these attempts again, while sessionStart
            // is left unchanged.
            this.failedCount = 0;
            this.appliedCount = 0;
        }
    }

    protected override ToolKind GetPageKey()
    {
        return ToolKind.TinTerrainRemove;
    }

    protected override void OnExitDrawingMode()
    {
    }

    protected override InputMode ReadInputMode()
    {
        return InputMode.RemoveObject;
    }

    protected override ProjectItemType? ReadProjectItemType()
    {
        return ProjectItemType.TinTerrainModifier;
    }

    /// <summary>
    /// Makes one creation attempt and records it in exactly one counter; when there is no current
    /// location, nothing is counted.
    /// </summary>
    private void ApplyAtCurrentLocation()
    {
        if (GetCurrentLocation() != null)
        {
            // The using block disposes the measurement source on every exit, including the early
            // return after a success.
            using (IMeasurementSource source = this.pagedSource.GetItemAt(null, 100))
            {
                Point2D position = GeometryHelper.ToPoint2D(GetCurrentLocation().GetFirst());
                UnitSet units = this.unitSettings.GetUnitSet().Value;
                // Only the first point of the location is used. A null sequence here, like a null
                // shape or a null factory result, ends in a failed count.
                ItemSequence sequence = this.geometryTransformer.Transform(position, units, source);

                bool created = false;
                if (sequence != null)
                {
                    Surface2 shape = ContourBuilder.BuildShape(sequence);
                    if (shape != null)
                    {
                        string name = this.projectItemNamer.GetTypeName(ProjectItemType.TinTerrainModifier);
                        int? order = this.projectItemNamer.GetTypeOrder(ProjectItemType.TinTerrainModifier);
                        int missingCount = this.statisticsProvider.GetMissingCount();

                        // Name and order come from the namer for the modifier type, and the
                        // selected count, event index and missing count are read fresh on each
                        // attempt.
                        if (this.itemFactory.CreateTerrainModifier(
                                name,
                                order,
                                this.listSelection.GetSelectedCount(),
                                this.eventStreamProvider.GetIndex(),
                                true,
                                shape,
                                missingCount,
                                TinTerrainModifierType.Replace) != null)
                        {
                            created = true;
                        }
                    }
                }

                if (created)
                {
                    // Returning here keeps a success from also being counted as a failure.
                    this.appliedCount++;
                    return;
                }

                this.failedCount++;
            }
        }
    }

    private void OnTriggered(ObservableBoolean value)
    {
        ApplyAtCurrentLocation();
    }
}
