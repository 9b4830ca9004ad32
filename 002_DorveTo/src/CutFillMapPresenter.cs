/*
 * Turns selection and list-change notifications into a stream of cut/fill legends, and applies
 * colour, bound and layer-index changes to the selected items through the style writer. Selection
 * changes always publish a legend (possibly null), while list changes publish only when they touch
 * a HighlightFeature and the _isSettingSubject flag is open. Each setter closes that flag and
 * defers list changes while it writes, so the notifications caused by its own writes are filtered
 * out. Legends reach subscribers through _rasterChanged, which drops consecutive legends that
 * compare equal.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using DorveTo.Core.Common.Domain.CutFillMap;
using DorveTo.Core.Common.Toolkit.Color;
using PostSharp.Patterns.Threading;

[Safe]
internal sealed class CutFillMapPresenter : CutFillMapFeatureService, IStatusNotifier
{
    private readonly IUnitSettings2 _unitSettings;
    private readonly IObservableList _observableList;
    private readonly IStyleWriter _styleWriter;
    private readonly IItemCollection3 _itemCollection;
    private readonly IEventStreamProvider _eventStreamProvider;
    private readonly IObservable<CutFillLegend> _rasterChanged;
    /// <summary>
    /// Both notification handlers push into this subject, and subscribers only see it through the
    /// distinct-filtered _rasterChanged.
    /// </summary>
    private readonly ISubject<CutFillLegend> _subjectRasterChanged = new Subject<CutFillLegend>();
    /// <summary>
    /// Gates the ObserveChanges subscription: list changes pass only while IsOpen() is true, and
    /// the setters hold a CloseScope around their writes.
    /// </summary>
    private readonly CriticalSectionFlag _isSettingSubject = new CriticalSectionFlag(true);

    public CutFillMapPresenter(
        IUnitSettings2 unitSettings,
        IObservableList observableList,
        IStyleWriter styleWriter,
        IItemCollection3 itemCollection,
        IEventStreamProvider eventStreamProvider)
    {
        _unitSettings = unitSettings;
        _observableList = observableList;
        _styleWriter = styleWriter;
        _itemCollection = itemCollection;
        _eventStreamProvider = eventStreamProvider;
        // Consecutive legends that compare equal, including two nulls in a row, are emitted only
        // once.
        _rasterChanged = _subjectRasterChanged.DistinctUntilChanged();

        // Every selection change publishes, even when GetRasterSetting returns null for a mixed or
        // empty selection.
        itemCollection.GetItemChanges().Subscribe(MessageSelectedChanged);
        observableList.ObserveChanges().Where(f => _isSettingSubject.IsOpen()).Subscribe(MessageRasterChanged);
    }

    IObservable<CutFillLegend> IStatusNotifier.StatusChanges()
    {
        return this._rasterChanged;
    }

    private static Color PositiveColorMin()
    {
        return Color.FromRgb(255, 255, 0);
    }

    private static Color PositiveColorMax()
    {
        return Color.FromRgb(0, 255, 255);
    }

    private static Color NegativeColorMax()
    {
        return Color.FromRgb(255, 0, 0);
    }

    private static Color NegativeColorMin()
    {
        return Color.FromRgb(0, 0, 255);
    }

    /// <summary>
    /// Tuple order is positive min, positive max, negative max, negative min, matching the
    /// deconstruction in ColorRastersAsync. Any scheme other than Discrete or Gradient throws.
    /// </summary>
    private static (Color, Color, Color, Color) GetColors(CutFillColors cutFillColors)
    {
        if (cutFillColors == CutFillColors.Discrete)
        {
            return (
                NegativeColorMax(),
                NegativeColorMax(),
                NegativeColorMin(),
                NegativeColorMin());
        }
        else if (cutFillColors != CutFillColors.Gradient)
        {
            throw new ArgumentOutOfRangeException(nameof(cutFillColors), cutFillColors, null);
        }
        else
        {
            return (
                PositiveColorMin(),
                NegativeColorMax(),
                PositiveColorMax(),
                NegativeColorMin());
        }
    }

    Task CutFillMapFeatureService.SetColorForSelectedCutFillMapItemsAsync(CutFillColors cutFillColors)
    {
        // Only base items that are ICompositeItem are restyled. An empty list skips all work, and
        // a completed task is still returned.
        var cutFillCellMaps = _itemCollection.GetBaseItems().OfType<ICompositeItem>().ToList();

        if (cutFillCellMaps.Any())
        {
            // Throws here, before any scope opens, when the scheme is neither Discrete nor
            // Gradient.
            var (positiveColorMin, positiveColorMax, negativeColorMax, negativeColorMin) = GetColors(cutFillColors);
            // The flag is closed before changes are deferred, and the usings dispose in reverse
            // order. Any changes flushed when the deferral ends therefore arrive while the flag is
            // still closed, and the filter drops them.
            using (_isSettingSubject.CloseScope())
            using (_observableList.DeferChanges())
            {
                foreach (var cutFillCellMap in cutFillCellMaps)
                {
                    _styleWriter.RedrawCutFillCellMap(
                        cutFillCellMap,
                        positiveColorMin,
                        positiveColorMax,
                        negativeColorMax,
                        negativeColorMin);
                }
            }
        }

        return Task.CompletedTask;
    }

    Task CutFillMapFeatureService.SetMinAndStretchToForSelectedCutFillMapItemsAsync(double x, double y)
    {
        var rasterCellMaps = _itemCollection.GetBaseItems().OfType<ICompositeItem>().ToList();
        if (rasterCellMaps.Any())
        {
            // Both inputs are converted to core units once, and every item gets the same symmetric
            // bounds. For example, x = 2 and y = 5 give (-2, -5, 2, 5) in core units.
            var xMeters = _unitSettings.LengthToCore(x);
            var yMeters = _unitSettings.LengthToCore(y);
            using (_isSettingSubject.CloseScope())
            using (_observableList.DeferChanges())
            {
                foreach (var gridRasterImage in rasterCellMaps)
                {
                    _styleWriter.SetBounds(
                        gridRasterImage,
                        -xMeters,
                        -yMeters,
                        xMeters,
                        yMeters);
                }
            }
        }

        return Task.CompletedTask;
    }

    Task CutFillMapFeatureService.SetReferenceStateForSelectedCutFillMapItemsAsync(int angle)
    {
        // This setter filters on HighlightFeature rather than ICompositeItem, and it passes the
        // angle straight through as the layer index.
        var rasterCellMaps = _itemCollection.GetBaseItems().OfType<HighlightFeature>().ToList();
        if (rasterCellMaps.Any())
        {
            using (_isSettingSubject.CloseScope())
            using (_observableList.DeferChanges())
            {
                foreach (var gridRasterImage in rasterCellMaps)
                {
                    _styleWriter.SetLayerIndex(gridRasterImage, angle);
                }
            }
        }

        return Task.CompletedTask;
    }

    private void MessageRasterChanged(IReadOnlyList<IPayloadReceiver> singleValues)
    {
        // Only a changed payload that is a property descriptor with a HighlightFeature context
        // triggers a rebuild, and the legend is then built from GetItems() rather than from the
        // change itself.
        if (singleValues.Any(f => f is IPropertyDescriptor descriptor && descriptor.GetItemContext() is HighlightFeature))
        {
            var rasterCellMaps = _itemCollection.GetItems();
            _subjectRasterChanged.OnNext(GetRasterSetting(rasterCellMaps));
        }
    }

    private void MessageSelectedChanged(IEnumerable<ITreeNode> selectedNodes)
    {
        _subjectRasterChanged.OnNext(GetRasterSetting(selectedNodes));
    }

    private CutFillLegend GetRasterSetting(IEnumerable<ITreeNode> nodes)
    {
        var nodeList = nodes.ToList();
        var rasterCellMaps = nodeList
            .Where(n => n.SelectedItem is ICompositeItem)
            .Select(n => (ICompositeItem)n.SelectedItem)
            .ToList();

        // A legend exists only when the selection is non-empty and every node's selected item is
        // composite. For example, three nodes with two composites yield null.
        if (rasterCellMaps.Count > 0 && rasterCellMaps.Count == nodeList.Count)
        {
            var first = rasterCellMaps[0];
            // Equal max and min cut colours mean the uniform scheme, because GetColors hands the
            // same colour to both slots of each pair for Discrete.
            var cutFillColors = first.GetMaxCutColor() == first.GetMinCutColor() ? CutFillColors.Discrete : CutFillColors.Gradient;
            var minDif = _unitSettings.LengthToDisplay(first.GetMinFillDifference());
            var maxDifference = _unitSettings.LengthToDisplay(first.GetMaxFillDifference());
            // A missing reference state id is published as -1.
            var excludedValue = first.GetReferenceStateId() ?? -1;
            // ExcludeNull is true only when every selected map has a surface, while the other
            // values come from the first map alone.
            var excludeNull = rasterCellMaps.All(i => i.HasSurface());

            var maxAndMin = GetMaxMinRaster(first);
            var minValue = maxAndMin.Item1;
            var maxValue = maxAndMin.Item2;

            // Sits 95% of the way from the minimum to the maximum. For example, min 2 and max 12
            // give 2 + 10 × 0.95 = 11.5 core units, which is then converted for display.
            var differ = minValue + ((maxValue - minValue) * 0.95);

            var maxValueForMinDifferenceForDisplay =
                _unitSettings.LengthToDisplay(differ);

            return new CutFillLegend
            {
                CutFillColors = cutFillColors,
                ExcludeNull = excludeNull,
                Opacity = maxDifference,
                MaxValueForMinDifferenceForDisplay = maxValueForMinDifferenceForDisplay,
                MinDifferenceForDisplay = minDif,
                ExcludedValue = excludedValue
            };
        }

        return null;
    }

    /// <summary>
    /// Falls back to (0, 10) when the map has no records. Otherwise it prefers the record whose
    /// first index matches the stream's current index and whose second index matches the map's
    /// reference state id, and failing that it uses the first record.
    /// </summary>
    private (double, double) GetMaxMinRaster(HighlightFeature cellMap)
    {
        var min = 0D;
        var max = 10D;

        var cutFill = cellMap.GetRecords()
            .FirstOrDefault(
                c => c.GetFirstIndex() == _eventStreamProvider.GetIndex()
                     && c.GetSecondIndex() == cellMap.GetReferenceStateId());

        if (cutFill != null)
        {
            // The minimum takes the smaller of height and |Z|, and the maximum takes the larger of
            // depth and |width|. For example, height 3 and Z -1 give min 1.
            min = Math.Min(cutFill.GetHeight(), Math.Abs(cutFill.GetZ()));
            max = Math.Max(cutFill.GetDepth(), Math.Abs(cutFill.GetWidth()));
        }
        else
        {
            var backUp = cellMap.GetRecords().FirstOrDefault();
            if (backUp != null)
            {
                min = Math.Min(backUp.GetHeight(), Math.Abs(backUp.GetZ()));
                max = Math.Max(backUp.GetDepth(), Math.Abs(backUp.GetWidth()));
            }
        }

        return (min, max);
    }

    /// <summary>
    /// Recomputes each map's bounds from its own records. Unlike the setters, it does not close the
    /// flag, so any list changes it triggers can pass the IsOpen filter.
    /// </summary>
    Task CutFillMapFeatureService.RetryCutFillMapItemsRefreshAsync()
    {
        var cutFillCellMaps = _itemCollection.GetBaseItems().OfType<ICompositeItem>().ToList();

        if (cutFillCellMaps.Any())
        {
            using (_observableList.DeferChanges())
            {
                (double, double) maxMin = default;
                foreach (var cellMap in cutFillCellMaps)
                {
                    maxMin = this.GetMaxMinRaster(cellMap);
                    var minValue = maxMin.Item1;
                    // The minimum fill difference replaces the computed minimum only when the maximum
                    // exceeds it by at least 0.1, e.g. difference 3 and max 3.05 keep the computed
                    // minimum.
                    if (maxMin.Item2 >= cellMap.GetMinFillDifference() + 0.1)
                    {
                        minValue = cellMap.GetMinFillDifference();
                    }

                    // Bounds are symmetric around zero, using the chosen minimum for the first
                    // pair and the record-derived maximum for the second pair.
                    _styleWriter.SetBounds(cellMap, -minValue, -maxMin.Item2, minValue, maxMin.Item2);
                }
            }
        }

        return Task.CompletedTask;
    }
}
