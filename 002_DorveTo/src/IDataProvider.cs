/*
 * Offers queries over a data set: sources, blocks, two point sequences, lines, styled items,
 * areas, groups, layers, sections, composites and labels. Several of these queries narrow their
 * results by an optional index. The spatial queries take a ReadOnlyPointList area. One returns
 * property providers and the other returns selectable tree nodes.
 */
using System.Collections.Generic;

internal interface IDataProvider
{
    IEnumerable<IInputStatus> GetSources();
    IEnumerable<IPropertyProvider> GetBlocks(int? index);
    IEnumerable<IStrokeStyleProvider> GetPoints2();
    IReadOnlyCollection<IMarkerStyle> GetLines();
    IEnumerable<IStrokeStyleProvider> GetPoints();
    IEnumerable<IStyledItem> GetStyledItems();
    IEnumerable<AreaResult> GetAreas();
    IEnumerable<IPropertyProvider> GetEntitiesIn(ReadOnlyPointList area);
    IEnumerable<ITreeNode> GetSelectableIn(ReadOnlyPointList area);
    IEnumerable<IPropertyProvider> GetAllEntities();
    IEnumerable<IPropertyProvider> GetVisibleEntities();
    bool HasEntities();
    IList<IScalableItem> GetGroups();
    IList<IAttachable2> GetLayers(int? index);
    IEnumerable<IColorLayer> GetSections(int? index);
    IEnumerable<ICompositeItem> GetComposites(int? index);
    IList<ILabelSource> GetLabels(int? index);
    /// <summary>
    /// Filters entities by type, and the generic parameter is constrained to IPropertyProvider
    /// subtypes.
    /// </summary>
    IList<T> GetEntitiesOf<T>() where T : IPropertyProvider;
    IReadOnlyList<IPropertyProvider> GetEntityAt(int index);
    /// <summary>
    /// The count is nullable, so callers may omit it, and the implementer decides the range length
    /// in that case.
    /// </summary>
    IReadOnlyList<IPropertyProvider> GetEntityRange(int start, int? count);
}
