using System;
using System.Collections.Generic;
using System.Linq;
using DorveTo.Core.Common.Domain.Material;

internal sealed partial class DrawingEventRouter
{
    private readonly IUndoManager _undoManager;
    private readonly IStyleWriter _styleWriter;
    private readonly IMapLayerUpdater _mapLayerUpdater;
    private readonly IReadinessCheck _readinessCheck;
    private readonly ICollectionQuery _collectionQuery;
    private readonly IIndexedSource _indexedSource;

    public DrawingEventRouter(IMaterialNotifier materialNotifier, IUndoManager undoManager, IItemCountStream itemCountStream, IStyleWriter styleWriter, IMapLayerUpdater mapLayerUpdater, IReadinessCheck readinessCheck, ICollectionQuery collectionQuery, IIndexedSource indexedSource)
    {
        _undoManager = undoManager;
        _styleWriter = styleWriter;
        _mapLayerUpdater = mapLayerUpdater;
        _readinessCheck = readinessCheck;
        _collectionQuery = collectionQuery;
        _indexedSource = indexedSource;
        // Subscriptions are never disposed, so the handlers live as long as the source streams.
        itemCountStream.ItemChanges().Subscribe(OnItemChanged);
        indexedSource.RangeChanges().Subscribe(OnRangeChanged);
        indexedSource.IndexChanges().Subscribe(OnIndexRemoved);
        materialNotifier.ObserveMaterials().Subscribe(OnMaterialChanged);
        materialNotifier.ObserveColors().Subscribe(color => OnColorChanged());
        materialNotifier.ObserveVisibility().Subscribe(visible => OnVisibilityChanged());
    }
    private void UpdateOverlapping(Rectangle2 area, int index)
    {
        // The method returns early when the check reports ready, and updates only when it is not
        // ready.
        if (_readinessCheck.IsReady())
        {
            return;
        }
        // An index equal to the count means the change was at the end; then every overlapping
        // clean record is invalidated, not just those that refer to the index.
        bool isLastIndex = _indexedSource.GetCount() == index;
        using (_undoManager.BeginChange())
        {
            foreach (HighlightFeature feature in GetFeatures())
            {
                if (!GeometryExtensions.Overlaps(GeometryExtensions.BoundsOf(GeometryExtensions5.ToPointList(feature.GetOutline())), area))
                {
                    continue;
                }
                foreach (MeasurementRecord2 record in feature.GetRecords())
                {
                    // Dirty records are skipped here; OnIndexRemoved handles records regardless of
                    // this flag.
                    if (record.IsDirty)
                    {
                        continue;
                    }
                    if (!isLastIndex && record.GetFirstIndex() != index && record.GetSecondIndex() != index)
                    {
                        continue;
                    }
                    _styleWriter.SetParentLayerId(feature, record.GetKey());
                }
            }
        }
    }
    private void UpdateMaterial(int index, Material material)
    {
        if (material == null)
        {
            return;
        }
        RefreshFeatures(index);
    }
    private void OnColorChanged()
    {
        RefreshFeatures(default(int?));
    }
    private void OnIndexRemoved(int index)
    {
        // One undo batch covers both passes, so removing an index undoes as one step.
        using (_undoManager.BeginChange())
        {
            IList<HighlightFeature> features = GetFeatures();
            foreach (HighlightFeature feature in features)
            {
                // The first pass clears the layer index of features that point at the removed
                // index.
                if (feature.GetLayerIndex() == index)
                {
                    _styleWriter.SetLayerIndex(feature, default(int?));
                }
            }
            foreach (HighlightFeature feature in features)
            {
                foreach (MeasurementRecord2 record in feature.GetRecords())
                {
                    if (record.GetFirstIndex() == index)
                    {
                        _styleWriter.SetLayerId(feature, record.GetKey());
                        if (record.GetSecondIndex().HasValue)
                        {
                            // The reference to the removed index is dropped and the other index is
                            // kept; a record with no other index keeps only the SetLayerId call.
                            MeasurementRecord2 updated = new MeasurementRecord2(default(int?), record.GetSecondIndex(), record.GetX(), record.GetY(), record.GetZ(), record.GetWidth(), record.GetHeight(), record.GetDepth(), record.IsDirty, record.GetKey());
                            _styleWriter.SetLayerSource(feature, updated);
                        }
                    }
                    else if (record.GetSecondIndex() == index)
                    {
                        _styleWriter.SetLayerId(feature, record.GetKey());
                        if (record.GetFirstIndex().HasValue)
                        {
                            MeasurementRecord2 updated = new MeasurementRecord2(record.GetFirstIndex(), default(int?), record.GetX(), record.GetY(), record.GetZ(), record.GetWidth(), record.GetHeight(), record.GetDepth(), record.IsDirty, record.GetKey());
                            _styleWriter.SetLayerSource(feature, updated);
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Every volume feature of the project, in all terrain states.
    /// </summary>
    private IList<HighlightFeature> GetFeatures()
    {
        return _collectionQuery.GetAllItems().OfType<HighlightFeature>().ToList();
    }
    /// <summary>
    /// Redraws the stockpiles that are drawn in the given material's colour; no index (the default
    /// material's colour or state changed) redraws them all.
    /// </summary>
    private void RefreshFeatures(int? materialIndex)
    {
        foreach (LayerNode node in _collectionQuery.GetAllItems().OfType<LayerNode>())
        {
            if (!materialIndex.HasValue || node.GetOptionalIndex() == materialIndex)
            {
                _mapLayerUpdater.ApplyFilter(node);
            }
        }
    }
    private void OnVisibilityChanged()
    {
        RefreshFeatures(default(int?));
    }
    /// <summary>
    /// Switching the shown terrain state redraws the stockpiles with the materials as they are now.
    /// </summary>
    private void UpdateRange(int previousIndex, int currentIndex)
    {
        RefreshFeatures(default(int?));
    }
    private void OnItemChanged(Tuple<Rectangle2, int> change)
    {
        UpdateOverlapping(change.Item1, change.Item2);
    }
    private void OnRangeChanged(ValueTuple<int, int> range)
    {
        UpdateRange(range.Item1, range.Item2);
    }
    private void OnMaterialChanged(Tuple<int, Material> values)
    {
        UpdateMaterial(values.Item1, values.Item2);
    }
}
