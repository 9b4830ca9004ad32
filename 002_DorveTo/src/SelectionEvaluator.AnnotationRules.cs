/*
 * Turns the item counts and text settings of a SelectionInfo into the yes/no answers and value
 * pairs that selection-dependent commands read. The nested cache keeps no fields, so each method's
 * result depends only on the SelectionInfo passed in. The methods take no part in each other's
 * results, so callers may use them in any order.
 */
using System;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Toolkit.Color;
using DorveTo.Core.GUI.Service.Contract.Selection;

internal sealed partial class SelectionEvaluator
    : ISelectionSink, IPropertyObservables, IBooNotifier, IRenderable2, IConnectionStreams, IObservableFlags2, IPlottable
    , IFlagSource2, IStyleStateSource, IStatusStream, IConnectionState, ISelectionCountProvider, IFlagObservables
    , IReadinessSource, IColorable, IStatusPing, IStateObservables, IToolPermissions, IStateStreams, ISelectionPolicy
    , IStateNotifier
{
    [Serializable]
    private sealed partial class PredicateCache
    {
        /// <summary>
        /// One shared instance serves all callers, which is possible because the class carries no
        /// state.
        /// </summary>
        public static readonly PredicateCache Instance = new PredicateCache();

        internal bool IsFullyAnnotatable(SelectionInfo info)
        {
            // Only name, elevation, volume and measurement counts open this gate; XY, area and
            // difference counts do not. If all four are zero, the method returns false even when
            // AnnotatableItems equals the total.
            if (info.ElevationAnnotatableItems > 0 || info.NameAnnotatableItems > 0 || info.VolumeAnnotatableItems > 0
                || info.MeasurementItems > 0)
            {
                // Example: 3 items, 1 name-annotatable, AnnotatableItems 3 gives true;
                // AnnotatableItems 2 gives false.
                return info.AnnotatableItems == info.TotalNumberOfItems;
            }

            return false;
        }

        /// <summary>
        /// These Has checks are true as soon as any one item carries that annotation, whatever the
        /// selection size.
        /// </summary>
        internal bool HasNameAnnotatedItems(SelectionInfo info)
        {
            return info.NameAnnotatedItems > 0;
        }

        internal bool HasElevationAnnotatedItems(SelectionInfo info)
        {
            return info.ElevationAnnotatedItems > 0;
        }

        internal bool HasXyAnnotatedItems(SelectionInfo info)
        {
            return info.XyAnnotatedItems > 0;
        }

        internal bool HasVolumeAnnotatedItems(SelectionInfo info)
        {
            return info.VolumeAnnotatedItems > 0;
        }

        internal bool HasAreaAnnotatedItems(SelectionInfo info)
        {
            return info.AreaAnnotatedItems > 0;
        }

        internal bool HasDifferenceAnnotatedItems(SelectionInfo info)
        {
            return info.DifferenceAnnotatedItems > 0;
        }

        /// <summary>
        /// The greater-than-zero test stops an empty selection (total 0, count 0) from counting as
        /// all-annotatable. Example: 4 items with 4 name-annotatable gives true, and 3 gives false.
        /// </summary>
        internal bool IsAllNameAnnotatable(SelectionInfo info)
        {
            return info.NameAnnotatableItems > 0 && info.NameAnnotatableItems == info.TotalNumberOfItems;
        }

        internal bool IsAllAnnotatable(SelectionInfo info)
        {
            return info.AnnotatableItems > 0 && info.AnnotatableItems == info.TotalNumberOfItems;
        }

        internal bool IsAllElevationAnnotatable(SelectionInfo info)
        {
            return info.ElevationAnnotatableItems > 0 && info.ElevationAnnotatableItems == info.TotalNumberOfItems;
        }

        internal bool IsAllXyAnnotatable(SelectionInfo info)
        {
            return info.XyAnnotatableItems > 0 && info.XyAnnotatableItems == info.TotalNumberOfItems;
        }

        internal bool IsAllVolumeAnnotatable(SelectionInfo info)
        {
            return info.VolumeAnnotatableItems > 0 && info.VolumeAnnotatableItems == info.TotalNumberOfItems;
        }

        internal bool IsAllDifferenceAnnotatable(SelectionInfo info)
        {
            return info.DifferenceAnnotatableItems > 0 && info.DifferenceAnnotatableItems == info.TotalNumberOfItems;
        }

        internal bool IsAllAreaAnnotatable(SelectionInfo info)
        {
            return info.AreaAnnotatableItems > 0 && info.AreaAnnotatableItems == info.TotalNumberOfItems;
        }

        /// <summary>
        /// Item1 is the text color the selection reports, and Item2 is its flag for several colors
        /// being selected, so callers get both in one call.
        /// </summary>
        internal Tuple<Color?, bool> GetTextColorState(SelectionInfo info)
        {
            return new Tuple<Color?, bool>(info.SelectionTextColor, info.MultipleTextColorsSelected);
        }

        internal Tuple<TextSize?, bool> GetTextSizeState(SelectionInfo info)
        {
            return new Tuple<TextSize?, bool>(info.SelectionTextSize, info.MultipleTextSizesSelected);
        }

        internal Tuple<double?, bool> GetSpotHeightSpacingState(SelectionInfo info)
        {
            return new Tuple<double?, bool>(info.SelectionSpotHeightSpacing, info.MultipleSpotHeightSpacingsSelected);
        }

        internal bool IsSingleVisibleVertexEditable(SelectionInfo info)
        {
            // True only when the selection holds exactly one item and that item counts as visible
            // and vertex-editable.
            return info.TotalNumberOfItems == 1 && info.VisibleVertexEditableItems == 1;
        }

        internal bool IsSingleBoundaryOrSurveyLine(SelectionInfo info)
        {
            return info.TotalNumberOfItems == 1 && (info.BoundaryItems == 1 || info.SurveyLineItems == 1);
        }

        internal bool IsSingleBoundaryLineOrProfile(SelectionInfo info)
        {
            // Same single-item rule as IsSingleBoundaryOrSurveyLine, widened so that a lone
            // profile item also passes.
            return info.TotalNumberOfItems == 1
                   && (info.BoundaryItems == 1 || info.SurveyLineItems == 1 || info.ProfileItems == 1);
        }
    }
}
