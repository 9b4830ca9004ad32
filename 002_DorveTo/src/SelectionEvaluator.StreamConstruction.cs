/*
 * Turns selection updates into many read-only state streams, all built once in the constructor.
 * Five subjects act as input points, and other code pushes values into them. Most streams are
 * derived from the selection subject: each incoming SelectionInfo goes through a predicate from
 * the shared PredicateCache instance or through an inline count test, and DistinctUntilChanged
 * usually drops repeated results. Style streams emit a tuple that pairs a nullable common value
 * with a flag. The subjects keep no current value, so a subscriber sees only values pushed after
 * it subscribes.
 */
#region

using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Domain.SelectionInfo;
using DorveTo.Core.Common.Toolkit.Color;
using DorveTo.Core.Common.Toolkit.Observable;
using DorveTo.Core.GUI.Service.Contract.Selection;

#endregion

internal sealed partial class SelectionEvaluator : ISelectionSink, IPropertyObservables, IBooNotifier, IRenderable2, IConnectionStreams, IObservableFlags2, IPlottable, IFlagSource2, IStyleStateSource, IStatusStream, IConnectionState, ISelectionCountProvider, IFlagObservables, IReadinessSource, IColorable, IStatusPing, IStateObservables, IToolPermissions, IStateStreams, ISelectionPolicy, IStateNotifier
{
    public SelectionEvaluator()
    {
        // The subjects are assigned before anything else because every stream below is composed
        // from them, and Rx's Select throws on a null source. Nothing is pushed here; values
        // arrive only when other code calls OnNext on these subjects.
        preSelectSignal = new Subject<ObservableBoolean>();
        postSelectSignal = new Subject<ObservableBoolean>();
        selectionInfoSignal = new Subject<SelectionInfo>();
        itemDisplaySignal = new Subject<ItemDisplayInfo>();
        selectionCountSignal = new Subject<List<SelectionCountInfo>>();

        // Each chain below builds its own pipeline over this one subject. Every subscription to
        // any stream therefore adds its own observer to the subject and evaluates its predicate
        // separately for each pushed SelectionInfo.
        IObservable<SelectionInfo> selection = selectionInfoSignal;
        // The instance is read once, and each method group below binds to that object when its
        // delegate is created here, not when a value arrives.
        var predicates = PredicateCache.Instance;

        // DistinctUntilChanged always passes the first value, then drops a value equal to the one
        // before it. For example, the inputs true, true, false emit true, false.
        canUndoStream = selection.Select<SelectionInfo, bool>(predicates.IsFullyAnnotatable).DistinctUntilChanged();
        // This stream and the five after it have no DistinctUntilChanged, so they emit on every
        // SelectionInfo. Three selections that each yield true produce three trues.
        canRedoStream = selection.Select<SelectionInfo, bool>(predicates.HasNameAnnotatedItems);
        canCutStream = selection.Select<SelectionInfo, bool>(predicates.HasElevationAnnotatedItems);
        canCopyStream = selection.Select<SelectionInfo, bool>(predicates.HasXyAnnotatedItems);
        canPasteStream = selection.Select<SelectionInfo, bool>(predicates.HasVolumeAnnotatedItems);
        canSelectAllStream = selection.Select<SelectionInfo, bool>(predicates.HasAreaAnnotatedItems);
        canDeleteStream = selection.Select<SelectionInfo, bool>(predicates.HasDifferenceAnnotatedItems);
        canRotateStream = selection.Select<SelectionInfo, bool>(predicates.IsAllNameAnnotatable).DistinctUntilChanged();
        canMoveStream = selection.Select<SelectionInfo, bool>(predicates.IsAllAnnotatable).DistinctUntilChanged();
        canScaleStream = selection.Select<SelectionInfo, bool>(predicates.IsAllElevationAnnotatable).DistinctUntilChanged();
        canMirrorStream = selection.Select<SelectionInfo, bool>(predicates.IsAllXyAnnotatable).DistinctUntilChanged();
        flagStream1 = selection.Select<SelectionInfo, bool>(predicates.IsAllVolumeAnnotatable).DistinctUntilChanged();
        canGroupStream = selection.Select<SelectionInfo, bool>(predicates.IsAllDifferenceAnnotatable).DistinctUntilChanged();
        canLockStream = selection.Select<SelectionInfo, bool>(predicates.IsAllAreaAnnotatable).DistinctUntilChanged();
        // Tuple equality compares its components by value. A freshly built tuple with the same
        // color and flag as the last one is therefore suppressed, even though it is a new object.
        fillColorChange = selection.Select<SelectionInfo, Tuple<Color?, bool>>(predicates.GetTextColorState).DistinctUntilChanged();
        textSizeChange = selection.Select<SelectionInfo, Tuple<TextSize?, bool>>(predicates.GetTextSizeState).DistinctUntilChanged();
        opacityStream = selection.Select<SelectionInfo, Tuple<double?, bool>>(predicates.GetSpotHeightSpacingState).DistinctUntilChanged();
        hasFill = selection.Select<SelectionInfo, bool>(predicates.IsSingleVisibleVertexEditable).DistinctUntilChanged();
        hasBorder = selection.Select<SelectionInfo, bool>(predicates.IsSingleBoundaryOrSurveyLine).DistinctUntilChanged();
        flagStream2 = selection.Select<SelectionInfo, bool>(predicates.IsSingleBoundaryLineOrProfile).DistinctUntilChanged();
        canDrawStream = selection.Select<SelectionInfo, bool>(predicates.CanDraw).DistinctUntilChanged();
        // This test is true only for a selection of exactly one item that is a visible surface. A
        // total of 2 gives false even if one of the items is a visible surface.
        flagStream3 = selection.Select(_ => _.TotalNumberOfItems == 1 && _.VisibleSurfaceItems == 1).DistinctUntilChanged();
        flagStream4 = selection.Select(_ => _.TotalNumberOfItems == 1 && _.ProfileItems == 1).DistinctUntilChanged();
        flagStream5 = selection.Select<SelectionInfo, bool>(predicates.EvaluatePrimaryRule).DistinctUntilChanged();
        flagStream6 = selection.Select<SelectionInfo, bool>(predicates.EvaluateSecondaryRule).DistinctUntilChanged();
        flagStream7 = selection.Select<SelectionInfo, bool>(predicates.EvaluateTertiaryRule).DistinctUntilChanged();
        // This test is true when one surface and any number of boundaries make up the whole
        // selection. For total 3, surfaces 1, boundaries 2 it gives true. For total 3, surfaces 1,
        // boundaries 1 it gives false, since the third item is of another kind. Two surfaces give
        // false.
        canFlattenStream = selection.Select(_ => _.TotalNumberOfItems == _.SurfaceItems + _.BoundaryItems && _.SurfaceItems == 1).DistinctUntilChanged();
        // An empty selection gives false, and any selection with one or more items gives true.
        canExportStream = selection.Select(_ => _.TotalNumberOfItems > 0).DistinctUntilChanged();
        // There is no DistinctUntilChanged here, so each selection emits even when the result
        // repeats.
        flagStream21 = selection.Select(_ => _.TotalNumberOfItems == 1 && _.SplittableItems == 1);
        canImportStream = selection.Select<SelectionInfo, bool>(predicates.CanImport).DistinctUntilChanged();
        canPrintStream = selection.Select<SelectionInfo, bool>(predicates.CanPrint).DistinctUntilChanged();
        flagStream8 = selection.Select<SelectionInfo, bool>(predicates.EvaluateAuxiliaryRule).DistinctUntilChanged();
        // The three linear kinds are summed and must account for every item. An empty selection
        // gives 0 > 0, which is false, so an empty selection never counts as all linear.
        flagStream9 = selection.Select(_ =>
        {
            var linearItems = _.SurveyLineItems + _.BoundaryItems + _.ProfileItems;
            return linearItems > 0 && linearItems == _.TotalNumberOfItems;
        }).DistinctUntilChanged();
        // Same non-empty "all of one kind" pattern: for surfaces 2 of total 2 it gives true; for
        // surfaces 2 of total 3 it gives false.
        flagStream10 = selection.Select(_ => _.SurfaceItems > 0 && _.SurfaceItems == _.TotalNumberOfItems).DistinctUntilChanged();
        // The tuple is built inline from two SelectionInfo properties instead of a predicate. The
        // bool reports whether several point colors are selected.
        borderColorChange = selection.Select(_ => new Tuple<Color?, bool>(_.SelectionPointColor, _.MultiplePointColorsSelected)).DistinctUntilChanged();
        pointSizeStream = selection.Select<SelectionInfo, Tuple<PointSymbolSize?, bool>>(predicates.GetPointSizeState).DistinctUntilChanged();
        pointShapeStream = selection.Select<SelectionInfo, Tuple<PointSymbolShape?, bool>>(predicates.GetPointShapeState).DistinctUntilChanged();
        colorChange1 = selection.Select<SelectionInfo, Tuple<Color?, bool>>(predicates.GetLineColorState).DistinctUntilChanged();
        lineThicknessChange1 = selection.Select<SelectionInfo, Tuple<LineThickness?, bool>>(predicates.GetLineThicknessState).DistinctUntilChanged();
        colorChange2 = selection.Select<SelectionInfo, Tuple<Color?, bool>>(predicates.GetSecondaryLineColorState).DistinctUntilChanged();
        lineThicknessChange2 = selection.Select<SelectionInfo, Tuple<LineThickness?, bool>>(predicates.GetSecondaryLineThicknessState).DistinctUntilChanged();
        colorChange3 = selection.Select<SelectionInfo, Tuple<Color?, bool>>(predicates.GetTertiaryColorState).DistinctUntilChanged();
        valueChange1 = selection.Select<SelectionInfo, Tuple<double?, bool>>(predicates.GetDoubleOptionState).DistinctUntilChanged();
        dashEnabledChange = selection.Select<SelectionInfo, Tuple<bool?, bool>>(predicates.GetDashEnabledState).DistinctUntilChanged();
        toggleChange1 = selection.Select(_ => new Tuple<bool?, bool>(_.SelectionShowSurfaceContours, _.MultipleShowSurfaceContoursSelected)).DistinctUntilChanged();
        canSmoothStream = selection.Select<SelectionInfo, bool>(predicates.CanSmooth).DistinctUntilChanged();
        flagStream11 = selection.Select(_ => _.BoundaryItems > 0 && _.BoundaryItems == _.TotalNumberOfItems).DistinctUntilChanged();
        allowsTextStream = selection.Select<SelectionInfo, bool>(predicates.AllowsText).DistinctUntilChanged();
        flagStream19 = selection.Select<SelectionInfo, bool>(predicates.EvaluateQuaternaryRule).DistinctUntilChanged();
        allowsDimensionStream = selection.Select<SelectionInfo, bool>(predicates.AllowsDimension).DistinctUntilChanged();
        // Cut-fill maps and stockpiles together must form the whole non-empty selection, and
        // volumes must be recalculable. For 2 cut-fill plus 1 stockpile of 3 with the flag set it
        // gives true; the same counts with the flag clear give false.
        allowsHatchStream = selection.Select(_ =>
            _.CutFillMapItems + _.StockpileItems > 0 &&
            _.CutFillMapItems + _.StockpileItems == _.TotalNumberOfItems &&
            _.VolumesCanBeRecalculated).DistinctUntilChanged();
        canOffsetStream = selection.Select<SelectionInfo, bool>(predicates.CanOffset).DistinctUntilChanged();
        canIntersectStream = selection.Select<SelectionInfo, bool>(predicates.CanIntersect).DistinctUntilChanged();
        flagStream12 = selection.Select<SelectionInfo, bool>(predicates.CoversAllGeometryItems).DistinctUntilChanged();
        flagStream13 = selection.Select<SelectionInfo, bool>(predicates.MatchesSurfaceCutFillStockpileTotal).DistinctUntilChanged();
        flagStream14 = selection.Select<SelectionInfo, bool>(predicates.AreAllItemsVolumeBasedOnTin).DistinctUntilChanged();
        flagStream15 = selection.Select<SelectionInfo, bool>(predicates.AreAllItemsBoundariesTriangulable).DistinctUntilChanged();
        allowsCreateWaterStream = selection.Select<SelectionInfo, bool>(predicates.AreAllItemsBoundaries).DistinctUntilChanged();
        flagStream16 = selection.Select<SelectionInfo, bool>(predicates.MatchesBoundarySurveyLineSurfaceMultipointTotal).DistinctUntilChanged();
        allowsMergePolylinesStream = selection.Select<SelectionInfo, bool>(predicates.AreAllItemsSurveyLinesMinTwo).DistinctUntilChanged();
        allowsConvertToBoundaryStream = selection.Select<SelectionInfo, bool>(predicates.AreAllItemsSurveyLinesPresent).DistinctUntilChanged();
        flagStream22 = selection.Select<SelectionInfo, bool>(predicates.ArePointsMergeable).DistinctUntilChanged();
        allowsUngroupStream = selection.Select<SelectionInfo, bool>(predicates.AreAllItemsOrderEditable).DistinctUntilChanged();
        flagStream17 = selection.Select<SelectionInfo, bool>(predicates.MatchesSurveyLineAndProfileTotal).DistinctUntilChanged();
        flagStream18 = selection.Select<SelectionInfo, bool>(predicates.AreAllItemsSurveyLinesOnly).DistinctUntilChanged();
        flagStream20 = selection.Select<SelectionInfo, bool>(predicates.IsSingleBoundaryOrSurveyLineItem).DistinctUntilChanged();
        allowsEditStream = selection.Select<SelectionInfo, bool>(predicates.AreAllItemsInvisible).DistinctUntilChanged();
        allowsScaleStream = selection.Select<SelectionInfo, bool>(predicates.IncludesClippingItems).DistinctUntilChanged();
        allowsMirrorStream = selection.Select<SelectionInfo, bool>(predicates.IncludesUnclippingItems).DistinctUntilChanged();
        flagStream23 = selection.Select<SelectionInfo, bool>(predicates.MatchesClippableAndBoundaryTotal).DistinctUntilChanged();
        // This stream is true only when DEM items alone make up a non-empty selection.
        allowsLabelStream = selection.Select(_ => _.DemItems > 0 && _.DemItems == _.TotalNumberOfItems).DistinctUntilChanged();
        angleChange = selection.Select<SelectionInfo, Tuple<double?, bool>>(predicates.GetRasterOffsetZWithMultipleFlag).DistinctUntilChanged();
        flagStream24 = selection.Select<SelectionInfo, bool>(predicates.AreAllItemsImages).DistinctUntilChanged();
        allowsRotateStream = selection.Select<SelectionInfo, bool>(predicates.HasOrthophotoItems).DistinctUntilChanged();
        // This stream has the same test as flagStream11 and is kept as a separate stream
        // for its own consumer.
        allowsSelectWithinStream = selection.Select(_ => _.BoundaryItems > 0 && _.BoundaryItems == _.TotalNumberOfItems).DistinctUntilChanged();
        // The flag comes from the shared predicate object like most others and changes only when
        // the emptiness result flips.
        flagStream25 = selection.Select<SelectionInfo, bool>(predicates.IsEmptySelection).DistinctUntilChanged();
        flagStream26 = selection.Select<SelectionInfo, bool>(predicates.HasPointBoundaryLineOrSurfaceItems).DistinctUntilChanged();
        allowsHideStream = selection.Select<SelectionInfo, bool>(predicates.AreAllItemsWater).DistinctUntilChanged();
        // This test needs at least one water item plus exactly one boundary, and nothing else. For
        // 2 water plus 1 boundary of total 3 it gives true. Two boundaries give false, and zero
        // water gives false.
        allowsLayerStream = selection.Select(_ =>
            _.WaterItems > 0 &&
            _.BoundaryItems == 1 &&
            _.TotalNumberOfItems == _.WaterItems + _.BoundaryItems).DistinctUntilChanged();
        // Measurement items must be the only kind present, and there must be at least one.
        allowsExportStream = selection.Select(_ => _.MeasurementItems > 0 && _.MeasurementItems == _.TotalNumberOfItems).DistinctUntilChanged();
        allowsPrintStream = selection.Select<SelectionInfo, bool>(predicates.AreAllItemsSlopeMeasurements).DistinctUntilChanged();
        gridColorChange = selection.Select<SelectionInfo, Tuple<Color?, bool>>(predicates.GetMeasurementLineColorWithMultipleFlag).DistinctUntilChanged();
        secondaryColorStream = selection.Select<SelectionInfo, Tuple<Color?, bool>>(predicates.GetMeasurementTextColorWithMultipleFlag).DistinctUntilChanged();
        fontSizeChange = selection.Select<SelectionInfo, Tuple<TextSize?, bool>>(predicates.GetMeasurementTextSizeWithMultipleFlag).DistinctUntilChanged();
        // The slope style tuple is built inline, pairing the common style with the flag for
        // several styles being selected.
        slopeMeasurementStyleStream = selection.Select(_ => new Tuple<SlopeMeasurementStyle?, bool>(_.SelectionMeasurementSlopeStyle, _.MultipleMeasurementSlopeStylesSelected)).DistinctUntilChanged();
        allowsAnnotationStream = selection.Select<SelectionInfo, bool>(predicates.HasOnlyStockpileItems).DistinctUntilChanged();
        // This stream is true only when profiles alone make up a non-empty selection.
        allowsAngleStream = selection.Select(_ => _.ProfileItems > 0 && _.ProfileItems == _.TotalNumberOfItems).DistinctUntilChanged();
        intOptionStream = selection.Select<SelectionInfo, Tuple<int?, bool>>(predicates.GetMaterialState).DistinctUntilChanged();
        // The inline tuple pairs the common TIN-reference state of the stockpiles with the flag
        // for several references being selected.
        toggleChange2 = selection.Select(_ => new Tuple<bool?, bool>(_.SelectionStockpileHasTinReference, _.MultipleStockpileReferencesSelected)).DistinctUntilChanged();
        intOptionStream2 = selection.Select<SelectionInfo, Tuple<int?, bool>>(predicates.GetStockpileReferenceState).DistinctUntilChanged();
        // This stream has no DistinctUntilChanged, so it emits on every selection like the ungated
        // streams above.
        allowsSelectAllStream = selection.Select<SelectionInfo, bool>(predicates.IsTriangulatable);
        // Repeats are judged by ItemDisplayInfo's default equality comparer, which is the one
        // DistinctUntilChanged uses without an argument.
        itemDisplayStream = itemDisplaySignal.DistinctUntilChanged();
        // The count lists pass through unchanged, so every pushed list reaches subscribers, with
        // no filtering of repeats.
        selectionCountStream = selectionCountSignal;
        // Both ObservableBoolean subjects are exposed directly, without dedup. Each value pushed
        // before or after selection reaches every current subscriber.
        primaryBooStream = preSelectSignal;
        refreshSignals = postSelectSignal;
    }
}
