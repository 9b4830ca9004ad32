/*
 * Predicates that decide from the counters and flags of a SelectionInfo whether a selection is
 * made up of, or matches, certain item kinds. Most "all items" checks compare one kind's count
 * with TotalNumberOfItems and add a positive-count guard, so an empty selection does not qualify.
 * Mixed-kind checks add several counts and compare the sum with the total. The tuple getters
 * return a selection-wide value together with the flag telling whether several differing values
 * were selected.
 */
using System;
using DorveTo.Core.GUI.Service.Contract.Selection;

internal sealed partial class SelectionEvaluator
{
    private sealed partial class PredicateCache
    {
        /// <summary>
        /// Compares with &gt;= rather than ==, so a kind sum above the total still passes.
        /// SurfaceItems is not counted here. Example: boundary 2 and survey point 1 with total 3
        /// gives 3 &gt;= 3, true; the same counts with total 4 give false.
        /// </summary>
        internal bool CoversAllGeometryItems(SelectionInfo details)
            => (details.BoundaryItems > 0 ||
                details.SurveyLineItems > 0 ||
                details.SurveyPointItems > 0 ||
                details.MultipointItems > 0) &&
               details.BoundaryItems + 
               details.SurveyLineItems + 
               details.SurveyPointItems + 
               details.MultipointItems >= details.TotalNumberOfItems;

        /// <summary>
        /// The sum must equal the total exactly, and at least one of the three kinds must be
        /// present. Example: surface 2, cut-fill 3, stockpile 0 and total 5 is true. All zeros with
        /// total 0 satisfy the equality but fail the presence guard.
        /// </summary>
        internal bool MatchesSurfaceCutFillStockpileTotal(SelectionInfo details)
            => details.TotalNumberOfItems ==
                   details.SurfaceItems +
                   details.CutFillMapItems +
                   details.StockpileItems &&
               (details.SurfaceItems > 0 ||
                details.CutFillMapItems > 0 ||
                details.StockpileItems > 0);

        internal bool AreAllItemsVolumeBasedOnTin(SelectionInfo details)
            => details.TotalNumberOfItems == details.VolumeItemsBasedOnTin &&
               details.VolumeItemsBasedOnTin > 0;

        /// <summary>
        /// Has the same boundary-only condition as AreAllItemsBoundaries, plus the
        /// CanBeTriangulated flag.
        /// </summary>
        internal bool AreAllItemsBoundariesTriangulable(SelectionInfo details)
            => details.CanBeTriangulated && details.BoundaryItems > 0 && details.TotalNumberOfItems == details.BoundaryItems;

        internal bool AreAllItemsBoundaries(SelectionInfo details)
            => details.BoundaryItems > 0 && details.TotalNumberOfItems == details.BoundaryItems;

        /// <summary>
        /// Unlike CoversAllGeometryItems, this counts SurfaceItems instead of SurveyPointItems and
        /// needs an exact equality with the total.
        /// </summary>
        internal bool MatchesBoundarySurveyLineSurfaceMultipointTotal(SelectionInfo details)
            => (details.BoundaryItems > 0
               || details.SurveyLineItems > 0
               || details.SurfaceItems > 0
               || details.MultipointItems > 0)
            && details.BoundaryItems
               + details.SurveyLineItems
               + details.SurfaceItems
               + details.MultipointItems == details.TotalNumberOfItems;

        /// <summary>
        /// A selection of a single survey line fails here because at least two are required.
        /// </summary>
        internal bool AreAllItemsSurveyLinesMinTwo(SelectionInfo details)
            => details.TotalNumberOfItems == details.SurveyLineItems &&
               details.SurveyLineItems >= 2;

        internal bool AreAllItemsSurveyLinesPresent(SelectionInfo details)
            => details.TotalNumberOfItems == details.SurveyLineItems && details.SurveyLineItems > 0;

        internal bool ArePointsMergeable(SelectionInfo details)
            => details.PointsCanBeMerged;

        internal bool AreAllItemsOrderEditable(SelectionInfo details)
            => details.OrderEditableItems > 0 && details.OrderEditableItems == details.TotalNumberOfItems;

        internal bool MatchesSurveyLineAndProfileTotal(SelectionInfo details)
            => (details.SurveyLineItems > 0 || details.ProfileItems > 0) && details.SurveyLineItems + details.ProfileItems == details.TotalNumberOfItems;

        /// <summary>
        /// The condition is identical to AreAllItemsSurveyLinesPresent.
        /// </summary>
        internal bool AreAllItemsSurveyLinesOnly(SelectionInfo details)
            => details.TotalNumberOfItems == details.SurveyLineItems && details.SurveyLineItems > 0;

        /// <summary>
        /// Requires exactly one item, and that item must be a boundary or a survey line. Total 1
        /// with boundary 1 is true; an empty selection fails the == 1 test.
        /// </summary>
        internal bool IsSingleBoundaryOrSurveyLineItem(SelectionInfo details)
            => details.BoundaryItems + details.SurveyLineItems == details.TotalNumberOfItems && details.TotalNumberOfItems == 1;

        /// <summary>
        /// Without the total &gt; 0 guard, an empty selection would pass, because 0 == 0.
        /// </summary>
        internal bool AreAllItemsInvisible(SelectionInfo details)
            => details.TotalNumberOfItems > 0 && details.InvisibleItems == details.TotalNumberOfItems;

        internal bool IncludesClippingItems(SelectionInfo details)
            => details.IncludesItemsForClipping;

        internal bool IncludesUnclippingItems(SelectionInfo details)
            => details.IncludesItemsForUnclipping;

        /// <summary>
        /// Allows clippable items plus at most one boundary. Example: clippable 3, boundary 1,
        /// total 4 is true; boundary 2 fails.
        /// </summary>
        internal bool MatchesClippableAndBoundaryTotal(SelectionInfo details)
            => details.ClippableItems > 0
            && details.BoundaryItems <= 1
            && details.ClippableItems + details.BoundaryItems == details.TotalNumberOfItems;

        internal bool AreAllItemsDem(SelectionInfo details)
            => details.DemItems > 0 && details.DemItems == details.TotalNumberOfItems;

        /// <summary>
        /// Item1 is the selection's raster Z offset, which may be null, and Item2 is the
        /// multiple-values flag, both passed through unchanged.
        /// </summary>
        internal Tuple<double?, bool> GetRasterOffsetZWithMultipleFlag(SelectionInfo details)
            => new Tuple<double?, bool>(details.SelectionRasterOffsetZ, details.MultipleRasterOffsetZSelected);

        internal bool AreAllItemsImages(SelectionInfo details)
            => details.ImageItems > 0 && details.ImageItems == details.TotalNumberOfItems;

        internal bool HasOrthophotoItems(SelectionInfo details)
            => details.OrthophotoItems > 0;

        /// <summary>
        /// The condition is identical to AreAllItemsBoundaries.
        /// </summary>
        internal bool IsBoundaryOnlySelection(SelectionInfo details)
            => details.BoundaryItems > 0 && details.BoundaryItems == details.TotalNumberOfItems;

        internal bool IsEmptySelection(SelectionInfo details)
            => details.TotalNumberOfItems == 0;

        /// <summary>
        /// Only checks that at least one of these kinds is present and ignores the total, so mixed
        /// selections that include other kinds also qualify.
        /// </summary>
        internal bool HasPointBoundaryLineOrSurfaceItems(SelectionInfo details)
            => details.SurveyPointItems > 0 ||
               details.BoundaryItems > 0 ||
               details.SurveyLineItems > 0 ||
               details.SurfaceItems > 0;

        internal bool AreAllItemsWater(SelectionInfo details)
            => details.WaterItems > 0 && details.TotalNumberOfItems == details.WaterItems;

        /// <summary>
        /// Needs water items plus exactly one boundary and nothing else. Water 2, boundary 1, total
        /// 3 is true.
        /// </summary>
        internal bool MatchesWaterAndSingleBoundaryTotal(SelectionInfo details)
            => details.WaterItems > 0 && details.BoundaryItems == 1 && details.TotalNumberOfItems == details.WaterItems + details.BoundaryItems;

        internal bool AreAllItemsMeasurements(SelectionInfo details)
            => details.MeasurementItems > 0 && details.TotalNumberOfItems == details.MeasurementItems;

        internal bool AreAllItemsSlopeMeasurements(SelectionInfo details)
            => details.SlopeMeasurementItems > 0 && details.TotalNumberOfItems == details.SlopeMeasurementItems;

        /// <summary>
        /// Follows the same value-plus-multiple-flag pattern as the raster offset getter, here for
        /// measurement line color.
        /// </summary>
        internal Tuple<DorveTo.Core.Common.Toolkit.Color.Color?, bool> GetMeasurementLineColorWithMultipleFlag(SelectionInfo domain)
            => new Tuple<DorveTo.Core.Common.Toolkit.Color.Color?, bool>(domain.SelectionMeasurementLineColor, domain.MultipleMeasurementLineColorsSelected);

        internal Tuple<DorveTo.Core.Common.Toolkit.Color.Color?, bool> GetMeasurementTextColorWithMultipleFlag(SelectionInfo domain)
            => new Tuple<DorveTo.Core.Common.Toolkit.Color.Color?, bool>(domain.SelectionMeasurementTextColor, domain.MultipleMeasurementTextColorsSelected);

        internal Tuple<DorveTo.Core.Common.Domain.Drawing.TextSize?, bool> GetMeasurementTextSizeWithMultipleFlag(SelectionInfo domain)
            => new Tuple<DorveTo.Core.Common.Domain.Drawing.TextSize?, bool>(domain.SelectionMeasurementTextSize, domain.MultipleMeasurementTextSizesSelected);
    }
}
