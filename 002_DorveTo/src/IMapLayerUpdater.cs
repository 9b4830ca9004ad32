/*
 * Pushes changes into map layers. It adds or removes selection records under a TinSurfaceStyle,
 * and adds or removes Vector32 features on a BorderElement. It also applies a layer, a drawing
 * style, or a LayerNode filter. Each add call has a matching remove call with the same arguments.
 */
using System.Collections.Generic;

internal interface IMapLayerUpdater
{
    void AddRecords(TinSurfaceStyle style, IEnumerable<IActiveSelectionView> records);
    void RemoveRecords(TinSurfaceStyle style, IEnumerable<IActiveSelectionView> records);
    void AddFeatures(BorderElement border, IEnumerable<Vector32> features);
    void RemoveFeatures(BorderElement border, IEnumerable<Vector32> features);
    void ApplyLayer(AreaItemData layer);
    void ApplyStyle(DrawingPropertySet style);
    void ApplyFilter(LayerNode node);
}
