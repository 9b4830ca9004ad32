/*
 * Keeps item annotations in step with the project's unit sets and terrain. The constructor sets up
 * three subscriptions that drive everything. A unit-set change reapplies units to every item.
 * Region changes from the paged source recompute all composite items within those regions. Project
 * item operations reapply units to the affected item contexts and queue recalculation of composite
 * items. Recalculation is posted through SchedulerBridge and runs one item at a time, showing a
 * progress dialog when spot heights are involved and hiding spot-height annotations on items that
 * fail or are left undone after a cancel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.ProjectContent;
using DorveTo.Core.Common.Domain.Property;
using static DorveTo.Core.Resources.L10N.Common.StringResources;

internal sealed partial class AnnotationSynchronizer
{
    private readonly IUnitSettings2 _unitSettings;
    private readonly IObservableList _itemList;
    private readonly IItemResolver2 _itemResolver;
    private readonly IPagedSource _pagedSource;
    private readonly IProgressDialogService _progressDialogService;
    private readonly IStyleWriter _styleWriter;
    private readonly IUnitConverter _unitConverter;
    private readonly ICollectionQuery _collectionQuery;

    public AnnotationSynchronizer(
        IUnitSettings2 unitSettings, IObservableList itemList,
        IDrawingStateSource drawingStateSource, IMeasurementSystemSource measurementSystemSource,
        IItemResolver2 itemResolver, IPagedSource pagedSource,
        IProgressDialogService progressDialogService, IStyleWriter styleWriter,
        IUnitConverter unitConverter, ICollectionQuery collectionQuery)
    {
        _unitSettings = unitSettings;
        _itemList = itemList;
        _itemResolver = itemResolver;
        _pagedSource = pagedSource;
        _progressDialogService = progressDialogService;
        _styleWriter = styleWriter;
        _unitConverter = unitConverter;
        _collectionQuery = collectionQuery;

        // The returned subscriptions are discarded with `_ =`, and each event stream is routed
        // straight to its handler.
        _ = measurementSystemSource.ObserveUnitSet()
            .Subscribe(_ => PropogateSettingsFromProject());
        // Each change pairs a rectangle with an int; OnWatchedQueueCountChanged forwards the whole
        // list as the regions for recalculation.
        _ = pagedSource.ObserveCounts()
            .Subscribe(OnWatchedQueueCountChanged);
        _ = drawingStateSource.GetProjectItemOperations()
            .Subscribe(OnCollectionChanged);
    }

    /// <summary>
    /// Passed to the unit converter as a lookup for each highlight feature. It merges the base
    /// source from GetItemAt(null, 100) with the feature's resolved surface or, when it has no
    /// surface, the source at its reference state id. In that second case GetReferenceStateId()
    /// must hold a value, because .Value is read.
    /// </summary>
    private IMeasurementSource QueryWatchedItems(HighlightFeature h)
    {
        var maxCount = _pagedSource.GetItemAt(null, 100);
        IMeasurementSource result = h.HasSurface()
            ? _itemResolver.Resolve(h.GetSurface())
            : _pagedSource.GetItemAt(h.GetReferenceStateId().Value, 100);
        return _itemResolver.Merge(maxCount, result, null);
    }

    private void OnCollectionChanged(IReadOnlyList<IProjectItemOperation> e)
    {
        // Both sets remove duplicates, so a context touched by several operations in one batch is
        // processed only once.
        var documentsToDo = new HashSet<IPropertyProvider>();
        var itemsToDo = new HashSet<ICompositeItem>();
        foreach(var item in e)
        {
            if(IsPertinentChange(item))
            {
                documentsToDo.Add(item.GetItemContext());
            }
            if(item.GetItemContext() is ICompositeItem ic)
            {
                // A composite item is queued for full recalculation only on Load or when one of
                // these three properties changes. Other pertinent changes only reapply units to
                // the item's context below.
                bool isPertinent = item is IPropertyDescriptor s &&
                    (s.GetPropertyType() == PropertyType.ShowSpotHeightAnnotations ||
                    s.GetPropertyType() == PropertyType.ReferenceStateId ||
                    s.GetPropertyType() == PropertyType.SpotHeightSpacing);
                if(item.GetOperationType() == ProjectItemOperationType.Load || isPertinent)
                {
                    itemsToDo.Add(ic);
                }
            }
        }

        // One source serves the whole batch and is disposed once every context has been updated.
        using(var maxCount = _pagedSource.GetItemAt(null, 100))
        {
            foreach(var item in documentsToDo)
            {
                _unitConverter.ApplyUnitsTo(
                    _unitSettings.GetUnitSet2(), _unitSettings.GetUnitSet(), item, maxCount);
            }
        }

        // Skips posting any work when no composite item qualified.
        if(itemsToDo.Any())
        {
            RecalculateItems(itemsToDo.ToList());
        }
    }

    /// <summary>
    /// A change of unit set rewrites the labels of every item in the new units.
    /// </summary>
    private void PropogateSettingsFromProject()
    {
        using(var maxCount = _pagedSource.GetItemAt(null, 100))
        {
            foreach(var item in _collectionQuery.GetAllItems())
            {
                _unitConverter.ApplyUnitsTo(
                    _unitSettings.GetUnitSet2(), _unitSettings.GetUnitSet(), item, maxCount);
            }
        }
    }

    /// <summary>
    /// Terrain changed in the given regions: the spot heights of the cut/fill items are recomputed
    /// there.
    /// </summary>
    private void OnWatchedQueueCountChanged(IReadOnlyList<Tuple<Rectangle2, int>> changes)
    {
        var items = _collectionQuery.GetAllItems().OfType<ICompositeItem>().ToList();
        if(items.Any())
        {
            RecalculateItems(items, changes);
        }
    }

    private bool IsPertinentChange(IProjectItemOperation e)
    {
        // An operation that is not a property descriptor counts only when it is a group item. A
        // descriptor counts only when its property type is in the list below.
        var item = e as IPropertyDescriptor;
        if(item is null)
        {
            return e is IGroupItem;
        }
        return item.GetPropertyType() == PropertyType.VolumeHistory ||
            item.GetPropertyType() == PropertyType.Polyline3D ||
            item.GetPropertyType() == PropertyType.Polygon3D ||
            item.GetPropertyType() == PropertyType.Location ||
            item.GetPropertyType() == PropertyType.ShowNameAnnotation ||
            item.GetPropertyType() == PropertyType.ShowElevationAnnotation ||
            item.GetPropertyType() == PropertyType.ShowXyAnnotation ||
            item.GetPropertyType() == PropertyType.ShowVolumeAnnotation ||
            item.GetPropertyType() == PropertyType.ShowAreaAnnotation ||
            item.GetPropertyType() == PropertyType.ReferenceStateId ||
            item.GetPropertyType() == PropertyType.Descriptor ||
            item.GetPropertyType() == PropertyType.Number ||
            item.GetPropertyType() == PropertyType.SlopeMeasurementStyle;
    }

    private void RecalculateItems(IReadOnlyList<ICompositeItem> items)
    {
        // The work is posted rather than awaited, so the event handler returns before
        // recalculation ends. Null regions select the unbounded ApplyUnitsAsync path.
        SchedulerBridge.PostTaskFunc(() => RecalculateItemsAsync(items, null));
    }

    private void RecalculateItems(IReadOnlyList<ICompositeItem> items,
        IReadOnlyList<Tuple<Rectangle2, int>> selectedPoints)
    {
        SchedulerBridge.PostTaskFunc(() => RecalculateItemsAsync(items, selectedPoints));
    }

    private async Task RecalculateItemsAsync(
        IReadOnlyList<ICompositeItem> items, IReadOnlyList<Tuple<Rectangle2, int>> selectedPoints)
    {
        IProgressReporter progressReporter = null;
        // The progress dialog appears only when at least one item shows spot heights, the costly
        // part of the recalculation. When it is absent,
        // progressReporter stays null and reporting becomes a no-op.
        if(items.Any(x => x.ShowsSpotHeightAnnotations()))
        {
            // The dialog shows the UpdatingAnnotations and CancelingDots texts; a cancel reaches
            // the loop below as OperationCanceledException.
            progressReporter = await _progressDialogService.LoadAdditionalContent(
                UpdatingAnnotations,
                CancelingDots);
        }
        using(progressReporter)
        {
            // Count is at least 1 here, because both callers check Any() before posting. With 4
            // items each item gets a 0.25 share of the total progress.
            double perItemCounter = 1d / items.Count;
            Func<double, Task> reportProgress = progressReporter is null
                ? (_ => Task.CompletedTask)
                : progressReporter.OnStartAsync();
            using(var maxCount = _pagedSource.GetItemAt(null, 100))
            {
                var failedToAny = new List<ICompositeItem>();
                int reallocatedCounter;
                for(reallocatedCounter = 0; reallocatedCounter < items.Count; reallocatedCounter++)
                {
                    var iHasContourInterval = items[reallocatedCounter];
                    // The lambda reads reallocatedCounter when it runs, which is the current index
                    // because the variable lives outside the loop. Example: 4 items, index 2, d =
                    // 0.5 gives 0.5 * 0.25 + 2 * 0.25 = 0.625.
                    Func<double, Task> incrementCounter = d =>
                        reportProgress(d * perItemCounter + reallocatedCounter * perItemCounter);

                    try
                    {
                        if(selectedPoints is null)
                        {
                            await _unitConverter.ApplyUnitsAsync(
                                _unitSettings.GetUnitSet2(), _unitSettings.GetUnitSet(), iHasContourInterval,
                                maxCount, QueryWatchedItems, incrementCounter);
                        }
                        else
                        {
                            // Only the rectangles go to the converter; the int paired with each
                            // one is not used.
                            var ranges = selectedPoints.Select(x => x.Item1).ToList();
                            // A false result does not stop the loop. The item is recorded and its
                            // spot heights are hidden after all items have run.
                            if(!await _unitConverter.TryApplyUnitsAsync(
                                _unitSettings.GetUnitSet2(), _unitSettings.GetUnitSet(), iHasContourInterval,
                                maxCount, QueryWatchedItems, incrementCounter, ranges))
                            {
                                failedToAny.Add(iHasContourInterval);
                            }
                        }
                    }
                    catch(OperationCanceledException)
                    {
                        // On cancel, the current item and every item after it lose their
                        // spot-height annotations in one deferred batch, and the loop ends. Items
                        // that failed earlier are still hidden below.
                        using(_itemList.DeferChanges())
                        {
                            for(int i = reallocatedCounter; i < items.Count; i++)
                            {
                                _styleWriter.SetSpotHeightAnnotationsVisible(items[i], false);
                            }
                        }
                        break;
                    }
                }
                if(failedToAny.Any())
                {
                    // DeferChanges groups the visibility changes so the list is notified once for
                    // the batch.
                    using(_itemList.DeferChanges())
                    {
                        foreach(var item in failedToAny)
                        {
                            _styleWriter.SetSpotHeightAnnotationsVisible(item, false);
                        }
                    }
                }
            }
        }
    }
}
