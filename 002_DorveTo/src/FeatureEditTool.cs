/*
 * Lets the user re-height a run of vertices on one line or closed ring target by linear
 * interpolation along the path between two picked vertices. StartZEditing copies the target's
 * vertices into mPoints and draws a locked outline plus one locked marker per vertex.
 * Selection-state events set the hovered vertex (mTargetHighlightIndex), and
 * PublishCurrentSelection turns hovers into a picked vertex (mPointSelectionIndex) and later into
 * an interpolation. ReflectInteraction redraws the preview path and marker colors after every
 * change to these two indices. Item-selection changes retarget the tool or exit, and payload
 * changes on the target rebuild it unless the tool is committing its own edit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Domain.Input;
using DorveTo.Core.Common.Domain.Project;
using DorveTo.Core.Common.Toolkit.Observable;

internal sealed class FeatureEditTool : SurveyMapViewModelBase
{
    /// <summary>
    /// Sentinel for both vertex indices meaning no vertex is picked or hovered.
    /// </summary>
    private const int NullReferenceIndex = -1;

    private readonly ICurrentValueSource mCurrentValueSource;
    private readonly IDrawingFactory mDrawingFactory;
    private readonly GraphicsLayer mGraphicsLayer;
    private readonly DrawingLayer mDrawingLayer;
    private readonly ISelectionFilterSource mSelectionFilterSource;
    private readonly EdgeColorizer mEdgeColorizer;
    private readonly IInputModeGuard mInputModeGuard;
    private readonly IStyleWriter mStyleWriter;
    private readonly ISelectionState mSelectionState;
    private readonly IItemVisibility mItemVisibility;
    /// <summary>
    /// Marker drawings in the same order as mPoints, so a marker's list index is its vertex index.
    /// </summary>
    private readonly List<IPlottedItem> mPointRenderingInfos = new List<IPlottedItem>();
    private readonly List<Vector32> mPoints = new List<Vector32>();
    /// <summary>
    /// Suppresses the payload-driven rebuild while this tool writes its own geometry back; see
    /// PublishCurrentSelection and OnTargetPayloadsChanged.
    /// </summary>
    private readonly CriticalSectionFlag mUpdateGuard = new CriticalSectionFlag(true);
    /// <summary>
    /// Either an IStrokeStyleProvider, treated as a closed ring, or an IStyledItem, treated as an
    /// open line; any other kind throws in CollectPoints, CommitPoints and SetTargetVisibility.
    /// </summary>
    private IPropertyProvider mTarget;
    /// <summary>
    /// Locked outline of the whole target, drawn in the default color.
    /// </summary>
    private IActiveSelectionView mLineToDelete;
    /// <summary>
    /// Preview of the interpolated path, drawn in the active color; it exists only while the path
    /// has at least two vertices.
    /// </summary>
    private IActiveSelectionView mLineToRedraw;
    private int mPointSelectionIndex;
    private int mTargetHighlightIndex;

    public FeatureEditTool(
        IServiceLocator services,
        ISelectionFilterSource selectionFilterSource,
        EdgeColorizer edgeColorizer,
        IInputModeGuard inputModeGuard,
        IObservableList payloads,
        IStyleWriter styleWriter,
        IItemVisibility itemVisibility,
        IPropertyProvider target)
        : base(services)
    {
        mCurrentValueSource = services.GetCatalog();
        mDrawingFactory = services.GetValidator();
        mGraphicsLayer = services.GetBuilder();
        mDrawingLayer = services.GetRepository();
        mSelectionFilterSource = selectionFilterSource;
        mEdgeColorizer = edgeColorizer;
        mInputModeGuard = inputModeGuard;
        mStyleWriter = styleWriter;
        mSelectionState = services.GetReader();
        mItemVisibility = itemVisibility;

        // The target is checked once here; later targets are checked in OnItemSelectionsChanged
        // before being adopted.
        if (!SelectionRules.IsPrimaryItem(target))
        {
            throw new ArgumentException(StringResolver.ResolveString(-1973152232));
        }

        mTarget = target;

        subscriptions.Add(new ObservableSubscription<Measurement2?>(
            mSelectionState.SelectedJnaStream(),
            OnActiveMeshObjectChanged));

        // Only change batches that touch the target pass the filter, and each is reduced to a bare
        // signal because the handler reloads everything from the target.
        subscriptions.Add(new ObservableSubscription<ObservableBoolean>(
            payloads.ObserveChanges()
                .Where(IsTargetPayload)
                .Select(i => ObservableBoolean.Default),
            i => OnTargetPayloadsChanged()));

        subscriptions.Add(new ObservableSubscription<IEnumerable<ITreeNode>>(
            services.GetMapper().GetItemChanges(),
            OnItemSelectionsChanged));
    }

    protected override bool IsGroupingEnabled() => false;

    protected override bool ShouldClearSelection() => false;

    protected override bool CanPublishSelection() => true;

    protected override bool GetInitialSelection() => false;

    protected override bool CanUpdateSelectionGroup() => true;

    protected override bool IsSnappingEnabled() => false;

    protected override bool GetDefaultInputState() => false;

    protected override bool GetCurrentInputState() => false;

    protected override bool CanCopyLabels() => true;

    protected override void OnListeningStarted()
    {
        // The target is hidden first so only this tool's outline and markers show for it.
        SetTargetVisibility(false);
        StartZEditing();
    }

    /// <summary>
    /// Passes every drawing this tool created to mGraphicsLayer.Visit, then undoes the hiding done
    /// in OnListeningStarted.
    /// </summary>
    protected override void ResetDrawingState()
    {
        if (mLineToDelete != null)
        {
            mGraphicsLayer.Visit(mLineToDelete);
            mLineToDelete = null;
        }

        if (mLineToRedraw != null)
        {
            mGraphicsLayer.Visit(mLineToRedraw);
            mLineToRedraw = null;
        }

        foreach (var i in mPointRenderingInfos)
        {
            mGraphicsLayer.Visit(i);
        }

        SetTargetVisibility(true);
    }

    protected override ToolKind GetPageKey() => ToolKind.InterpolateZ;

    protected override void OnExitDrawingMode()
    {
        // ReflectInteraction runs only when a pick is actually dropped.
        if (mPointSelectionIndex != NullReferenceIndex)
        {
            mPointSelectionIndex = NullReferenceIndex;
            ReflectInteraction();
        }
    }

    protected override InputMode ReadInputMode() => InputMode.InterpolateZ;

    protected override ProjectItemType? ReadProjectItemType() => null;

    /// <summary>
    /// Turns the current hover into an action. Hover with no pick picks the hovered vertex. Hover
    /// on a different vertex than the pick interpolates the path between them. Hover on the picked
    /// vertex drops the pick, and so does a publish with no hover while a vertex is picked.
    /// </summary>
    protected override void PublishCurrentSelection()
    {
        if (mTargetHighlightIndex != NullReferenceIndex)
        {
            if (mPointSelectionIndex != NullReferenceIndex)
            {
                if (mPointSelectionIndex != mTargetHighlightIndex)
                {
                    var lineIndices = computeLineIndices();
                    // The path's points are turned into a ring and height-interpolated, and each
                    // result at position i is written back to vertex lineIndices[i].
                    var interpolated = GeometryExtensions4.MakeValidRing(lineIndices.Select(j => mPoints[j]));
                    interpolated = GeometryExtensions4.InterpolateHeights(interpolated);

                    for (var i = 0; i < lineIndices.Count; i++)
                    {
                        mPoints[lineIndices[i]] = interpolated[i];
                    }

                    // While the guard scope is active, the payload change caused by CommitPoints
                    // skips its own rebuild, since StartZEditing is called directly here.
                    // CommitPoints must run first so StartZEditing reloads the committed heights,
                    // after which the pick is cleared.
                    using (mUpdateGuard.CloseScope())
                    {
                        CommitPoints();
                        StartZEditing();
                        OnPointInteraction(NullReferenceIndex);
                    }
                }
                else
                {
                    OnPointInteraction(NullReferenceIndex);
                }
            }
            else
            {
                OnPointInteraction(mTargetHighlightIndex);
            }
        }
        else if (mPointSelectionIndex != NullReferenceIndex)
        {
            OnPointInteraction(NullReferenceIndex);
        }

        base.PublishCurrentSelection();
    }

    protected override HashSet<IFlagProvider2> CreateSelectionSet()
    {
        // The outline and all vertex markers form the set handed to the base class.
        var extentsItems = new HashSet<IFlagProvider2>() { (IFlagProvider2)mLineToDelete };

        mPointRenderingInfos.ForEach(i => extentsItems.Add((IFlagProvider2)i));

        return extentsItems;
    }

    protected override Task InitializeCoreAsync()
    {
        return Task.CompletedTask;
    }

    protected override async Task DetachCoreAsync()
    {
        await base.DetachCoreAsync();
        await mInputModeGuard.CanEnterMode(InputMode.InterpolateZ);
    }

    protected override async Task StopCoreAsync()
    {
        await base.StopCoreAsync();
        await mInputModeGuard.CanEnterMode(InputMode.OnTerrainEditing);
    }

    protected override async Task ResumeCoreAsync()
    {
        await base.ResumeCoreAsync();
        await mInputModeGuard.CanEnterMode(InputMode.XYEditing);
    }

    protected override async Task UpdateCoreAsync()
    {
        await base.UpdateCoreAsync();
        await mInputModeGuard.CanEnterMode(InputMode.ZEditing);
    }

    /// <summary>
    /// A Shift change can flip which way round a closed ring the path runs, so the preview is
    /// redrawn.
    /// </summary>
    protected override Task ShiftHeldChangedCoreAsync(bool isShiftHeld)
    {
        ReflectInteraction();
        return base.ShiftHeldChangedCoreAsync(isShiftHeld);
    }

    private void OnItemSelectionsChanged(IEnumerable<ITreeNode> args)
    {
        // A single node still on the current target is ignored so the pick and hover survive.
        var argsList = args.ToList();

        if (argsList.Count == 1 && argsList[0].SelectedItem == mTarget)
        {
            return;
        }

        IPropertyProvider target = null;

        // Any number of nodes other than one leaves target null, which ends in ExitDrawing.
        if (argsList.Count == 1)
        {
            target = argsList[0].SelectedItem;
        }

        mPointSelectionIndex = NullReferenceIndex;
        mTargetHighlightIndex = NullReferenceIndex;

        // A new primary target first gets its old target's visibility restored, then is hidden and
        // rebuilt from scratch.
        if (target != null & SelectionRules.IsPrimaryItem(target))
        {
            SetTargetVisibility(true);
            mTarget = target;
            SetTargetVisibility(false);
            StartZEditing();
            return;
        }

        ExitDrawing();
    }

    private void OnTargetPayloadsChanged()
    {
        // A target that has become hidden ends the tool instead of being redrawn.
        if (!((IVisibleItem)mTarget).IsVisible)
        {
            ExitDrawing();
            return;
        }

        if (mUpdateGuard.IsOpen())
        {
            StartZEditing();
        }
    }

    /// <summary>
    /// Looks through the current selection for an item whose store is one of this tool's markers.
    /// The first match's list index becomes the hover, updated only if it changed. With no match
    /// the hover is cleared, which redraws even if it was already clear.
    /// </summary>
    private void OnActiveMeshObjectChanged(Measurement2? args)
    {
        var newTargetIsMine = false;

        var meshPointRenderingInfos = mSelectionState.GetSelectedList()
            .Select(i => i.GetStore())
            .OfType<IPlottedItem>();

        foreach (var i in meshPointRenderingInfos)
        {
            for (var j = 0; j < mPointRenderingInfos.Count; j++)
            {
                if (mPointRenderingInfos[j] == i)
                {
                    if (mTargetHighlightIndex != j)
                    {
                        OnTargetHighlight(j);
                    }

                    newTargetIsMine = true;

                    break;
                }
            }

            if (newTargetIsMine)
            {
                break;
            }
        }

        if (!newTargetIsMine)
        {
            OnTargetHighlight(NullReferenceIndex);
        }
    }

    /// <summary>
    /// Rebuilds all drawings from the target's current geometry. Old outline, preview and markers
    /// go to mGraphicsLayer.Visit before new ones are made, so each vertex has exactly one marker.
    /// </summary>
    private void StartZEditing()
    {
        mPoints.Clear();
        mPoints.AddRange(CollectPoints());

        if (mLineToDelete != null)
        {
            mGraphicsLayer.Visit(mLineToDelete);
            mLineToDelete = null;
        }

        if (mLineToRedraw != null)
        {
            mGraphicsLayer.Visit(mLineToRedraw);
            mLineToRedraw = null;
        }

        var outline = CollectSegment();

        mLineToDelete = mDrawingFactory.CreateLine(outline, true, SurveyColors.Default, LineThickness.Normal, true);
        mDrawingLayer.SetLocked(mLineToDelete, true);

        foreach (var i in mPointRenderingInfos)
        {
            mGraphicsLayer.Visit(i);
        }
        mPointRenderingInfos.Clear();

        for (var i = 0; i < mPoints.Count; i++)
        {
            var pointRenderingInfo = mDrawingFactory.CreatePoint(mPoints[i], true, SurveyColors.Default, ColorValue.Filled, PointSymbolSize.Normal, true);
            mPointRenderingInfos.Add(pointRenderingInfo);
            mDrawingLayer.SetLocked(pointRenderingInfo, true);
        }

        var selectionInformation = mSelectionFilterSource.GetFilter();

        // A previous single-vertex pick is restored only if the stored filter refers to this same
        // target object and records the same vertex count. For example, after a commit that keeps
        // 12 vertices, a stored pick of vertex 4 is kept.
        if (selectionInformation != null && ReferenceEquals(selectionInformation.SelectedItem, mTarget) &&
            selectionInformation.GetIndex() == mPoints.Count &&
            selectionInformation.GetSelectedIndices().Count == 1)
        {
            mPointSelectionIndex = selectionInformation.GetSelectedIndices()[0];
        }
        else
        {
            mPointSelectionIndex = NullReferenceIndex;
        }
        // The hover is always cleared because markers were recreated; the next selection-state
        // event sets it again.
        mTargetHighlightIndex = NullReferenceIndex;

        ReflectInteraction();
    }

    /// <summary>
    /// Stores the pick, mirrors it into mSelectionFilterSource so StartZEditing can restore it
    /// later, and redraws. An index of NullReferenceIndex stores a null filter.
    /// </summary>
    private void OnPointInteraction(int index)
    {
        mPointSelectionIndex = index;
        mSelectionFilterSource.SetFilter(CurrentSelectionInformation);
        ReflectInteraction();
    }

    /// <summary>
    /// Describes the pick as the target, its current vertex count and a one-element index list. It
    /// is null when nothing is picked.
    /// </summary>
    private Selection2 CurrentSelectionInformation
    {
        get
        {
            if (mPointSelectionIndex != NullReferenceIndex)
            {
                if (mTarget is IStyledItem styled)
                {
                    return new Selection2(styled, styled.GetStyle().Count, new List<int>() { mPointSelectionIndex });
                }

                if (mTarget is IStrokeStyleProvider strokeStyled)
                {
                    return new Selection2(strokeStyled, strokeStyled.GetStrokeStyle().Count, new List<int>() { mPointSelectionIndex });
                }
            }

            return null;
        }
    }

    private void OnTargetHighlight(int index)
    {
        mTargetHighlightIndex = index;
        ReflectInteraction();
    }

    /// <summary>
    /// A ring target gets its geometry rebuilt with BuildRing and an open target gets it through
    /// MakeValidRing. Both are written from the whole of mPoints, not only the edited path.
    /// </summary>
    private void CommitPoints()
    {
        if (mTarget is IStrokeStyleProvider strokeStyled)
        {
            mStyleWriter.SetCircleGeometry(strokeStyled, GeometryExtensions5.BuildRing(mPoints));
            return;
        }

        if (mTarget is IStyledItem styled)
        {
            mStyleWriter.SetLineGeometry(styled, GeometryExtensions4.MakeValidRing(mPoints));
            return;
        }

        throw new Exception(StringResolver.ResolveString(-1973151762));
    }

    /// <summary>
    /// Two or more path indices create the preview once and afterwards only update its points. A
    /// shorter path passes the preview to Visit and drops it. Markers on the path are then colored
    /// active and all others default, so a single picked or hovered vertex still shows highlighted.
    /// </summary>
    private void ReflectInteraction()
    {
        var lineIndices = computeLineIndices();

        if (lineIndices.Count >= 2)
        {
            var polygon = GeometryExtensions4.MakeValidRing(lineIndices.Select(j => mPoints[j]));
            polygon = GeometryExtensions4.InterpolateHeights(polygon);

            if (mLineToRedraw == null)
            {
                mLineToRedraw = mDrawingFactory.CreateLine(polygon, true, SurveyColors.Active, LineThickness.Normal, false);
                mDrawingLayer.SetLocked(mLineToRedraw, true);
            }
            else
            {
                mEdgeColorizer.SetBoundaryPoints(mLineToRedraw, polygon);
            }
        }
        else if (mLineToRedraw != null)
        {
            mGraphicsLayer.Visit(mLineToRedraw);
            mLineToRedraw = null;
        }

        var indicesHashSet = lineIndices.ToHashSet();
        for (var i = 0; i < mPointRenderingInfos.Count; i++)
        {
            var color = SurveyColors.Default;
            if (indicesHashSet.Contains(i))
            {
                color = SurveyColors.Active;
            }

            mEdgeColorizer.SetMarkerColor(mPointRenderingInfos[i], color);
        }
    }

    /// <summary>
    /// Returns the inclusive vertex path from the pick to the hover, wrapping past the last vertex
    /// back to 0. On an open line the walk always runs from the lower index to the higher, so picks
    /// 7 and 3 give 3, 4, 5, 6, 7. When only one of the two is set, or both are the same vertex,
    /// the path is that single vertex; with neither it is empty.
    /// </summary>
    private List<int> computeLineIndices()
    {
        var lineIndices = new List<int>();

        if (mPointSelectionIndex != NullReferenceIndex)
        {
            if (mTargetHighlightIndex != NullReferenceIndex && mTargetHighlightIndex != mPointSelectionIndex)
            {
                var targetIndex = Math.Min(mTargetHighlightIndex, mPointSelectionIndex);
                var otherIndex = Math.Max(mTargetHighlightIndex, mPointSelectionIndex);

                if (HasClosedShape())
                {
                    // On a closed shape the two picked vertices split the ring into two paths; the
                    // range is flipped so the walk goes the other way round, depending on whether
                    // Shift is held. With 10 points and picks 2 and 5, the gap 3 is at most 10 / 2,
                    // so without Shift the walk is 2..5 while with Shift held it is 5, 6, ..., 9, 0,
                    // 1, 2.
                    var flipRange = otherIndex - targetIndex <= mPoints.Count / 2;

                    if (GetIsShiftHeld() == flipRange)
                    {
                        var temp = targetIndex;
                        targetIndex = otherIndex;
                        otherIndex = temp;
                    }
                }

                var index = targetIndex;
                while (index != otherIndex)
                {
                    lineIndices.Add(index);
                    index++;

                    if (index == mPoints.Count)
                    {
                        index = 0;
                    }
                }

                lineIndices.Add(index);
            }
            else
            {
                lineIndices.Add(mPointSelectionIndex);
            }
        }
        else if (mTargetHighlightIndex != NullReferenceIndex)
        {
            lineIndices.Add(mTargetHighlightIndex);
        }

        return lineIndices;
    }

    /// <summary>
    /// For a ring the first point is repeated at the end so the outline closes; 4 vertices give 5
    /// outline points.
    /// </summary>
    private ItemList CollectSegment()
    {
        var pointsList = mPoints.ToList();

        if (HasClosedShape())
        {
            pointsList.Add(pointsList[0]);
        }

        return new ItemList(pointsList);
    }

    /// <summary>
    /// Copies the target's points so edits to mPoints do not touch the target until CommitPoints.
    /// </summary>
    private List<Vector32> CollectPoints()
    {
        if (mTarget is IStrokeStyleProvider strokeStyled)
        {
            return strokeStyled.GetStrokeStyle().ToList();
        }

        if (mTarget is IStyledItem styled)
        {
            return styled.GetStyle().ToList();
        }

        throw new Exception(StringResolver.ResolveString(-1973151762));
    }

    private bool HasClosedShape()
    {
        return mTarget is IStrokeStyleProvider;
    }

    /// <summary>
    /// A target that is already hidden is left alone both when hiding and when restoring, so the
    /// tool never changes the visibility of a target it did not hide.
    /// </summary>
    private void SetTargetVisibility(bool restore)
    {
        if (!((IVisibleItem)mTarget).IsVisible)
        {
            return;
        }

        if (mTarget is IStrokeStyleProvider strokeStyled)
        {
            mItemVisibility.ApplyVisibility(strokeStyled, restore);
            return;
        }

        if (mTarget is IStyledItem styled)
        {
            mItemVisibility.ApplyVisibility(styled, restore);
            return;
        }

        throw new InvalidOperationException(StringResolver.ResolveString(-1973151310));
    }

    private bool IsTargetPayload(IReadOnlyList<IPayloadReceiver> payloads)
    {
        return payloads.Any(RefersToTarget);
    }

    /// <summary>
    /// A payload refers to the target only when it is a property descriptor whose item context is
    /// the very same object as mTarget.
    /// </summary>
    private bool RefersToTarget(IPayloadReceiver payload)
    {
        return payload is IPropertyDescriptor descriptor && ReferenceEquals(descriptor.GetItemContext(), mTarget);
    }
}
