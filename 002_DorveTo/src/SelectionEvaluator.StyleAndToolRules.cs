using System;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Toolkit.Color;
using DorveTo.Core.GUI.Service.Contract.Selection;

internal sealed partial class SelectionEvaluator : ISelectionSink, IPropertyObservables, IBooNotifier, IRenderable2, IConnectionStreams, IObservableFlags2, IPlottable, IFlagSource2, IStyleStateSource, IStatusStream, IConnectionState, ISelectionCountProvider, IFlagObservables, IReadinessSource, IColorable, IStatusPing, IStateObservables, IToolPermissions, IStateStreams, ISelectionPolicy, IStateNotifier
{
	private sealed partial class PredicateCache
	{
		internal Tuple<SlopeMeasurementStyle?, bool> GetSlopeStyleState(SelectionInfo selection)
		{
			// Pairs the shared slope style with a flag telling whether the selection mixes several
			// styles, so callers can tell one style apart from a mixed one.
			return new Tuple<SlopeMeasurementStyle?, bool>(selection.SelectionMeasurementSlopeStyle, selection.MultipleMeasurementSlopeStylesSelected);
		}

		internal bool HasOnlyStockpileItems(SelectionInfo selection)
		{
			// An empty selection gives false, because at least one stockpile item is required and
			// a selection of 0 of 0 does not count.
			return selection.StockpileItems > 0 && selection.StockpileItems == selection.TotalNumberOfItems;
		}

		internal bool HasOnlyProfileItems(SelectionInfo selection)
		{
			// As with stockpiles, at least one profile item is required, so an empty selection is
			// not "only profiles".
			return (selection.ProfileItems > 0) && (selection.ProfileItems == selection.TotalNumberOfItems);
		}

		internal Tuple<int?, bool> GetMaterialState(SelectionInfo selection)
		{
			return new Tuple<int?, bool>(selection.SelectionMaterialId, selection.MultipleMaterialsSelected);
		}

		internal Tuple<bool?, bool> GetTinReferenceState(SelectionInfo selection)
		{
			return new Tuple<bool?, bool>(selection.SelectionStockpileHasTinReference, selection.MultipleStockpileReferencesSelected);
		}

		/// <summary>
		/// Shares the multiple-references flag with the TIN reference state, so both report mixed
		/// on the same condition.
		/// </summary>
		internal Tuple<int?, bool> GetStockpileReferenceState(SelectionInfo selection)
		{
			return new Tuple<int?, bool>(selection.SelectionStockpileReferenceState, selection.MultipleStockpileReferencesSelected);
		}

		internal bool IsTriangulatable(SelectionInfo selection)
		{
			return selection.CanBeTriangulated;
		}
		// The stream rules below had no body in any piece; each is read from its name, its place
		// among the streams and the one SelectionInfo count that names the same thing.
		internal bool CanDraw(SelectionInfo selection)
			=> selection.TotalNumberOfItems == 1 && selection.VertexEditableItems == 1;

		internal bool EvaluatePrimaryRule(SelectionInfo selection)
			=> selection.SurveyItems > 0 && selection.SurveyItems == selection.TotalNumberOfItems;

		internal bool EvaluateSecondaryRule(SelectionInfo selection)
			=> selection.TotalNumberOfItems == 1 && selection.VisibleCutFillMapItems == 1;

		internal bool EvaluateTertiaryRule(SelectionInfo selection)
			=> selection.VolumeItemsBasedOnState > 0 && selection.VolumeItemsBasedOnState == selection.TotalNumberOfItems;

		// Moving to a layer (LayerViewModel.AllowsMoveToLayer) needs an item outside the active layer.
		internal bool CanImport(SelectionInfo selection)
			=> selection.ItemsNotInActiveLayer > 0;

		internal bool CanPrint(SelectionInfo selection)
			=> selection.SurveyPointItems > 0 && selection.SurveyPointItems == selection.TotalNumberOfItems;

		internal bool EvaluateAuxiliaryRule(SelectionInfo selection)
			=> selection.SurveyPointItems + selection.MultipointItems > 0
			   && selection.SurveyPointItems + selection.MultipointItems == selection.TotalNumberOfItems;

		internal bool CanSmooth(SelectionInfo selection)
			=> selection.SurveyLineItems + selection.BoundaryItems > 0
			   && selection.SurveyLineItems + selection.BoundaryItems == selection.TotalNumberOfItems;

		internal bool AllowsText(SelectionInfo selection)
			=> selection.AnnotatableItems > 0;

		internal bool EvaluateQuaternaryRule(SelectionInfo selection)
			=> selection.CutFillMapItems > 0 && selection.CutFillMapItems == selection.TotalNumberOfItems;

		internal bool AllowsDimension(SelectionInfo selection)
			=> selection.MeasurementItems > 0;

		internal bool CanOffset(SelectionInfo selection)
			=> selection.TotalNumberOfItems == 1 && selection.SurveyLineItems + selection.BoundaryItems == 1;

		internal bool CanIntersect(SelectionInfo selection)
			=> selection.SurveyLineItems + selection.BoundaryItems >= 2
			   && selection.SurveyLineItems + selection.BoundaryItems == selection.TotalNumberOfItems;

		internal Tuple<PointSymbolSize?, bool> GetPointSizeState(SelectionInfo selection)
			=> new Tuple<PointSymbolSize?, bool>(selection.SelectionPointSymbolSize, selection.MultiplePointSizesSelected);

		internal Tuple<PointSymbolShape?, bool> GetPointShapeState(SelectionInfo selection)
			=> new Tuple<PointSymbolShape?, bool>(selection.SelectionPointSymbol, selection.MultiplePointSymbolsSelected);

		internal Tuple<Color?, bool> GetLineColorState(SelectionInfo selection)
			=> new Tuple<Color?, bool>(selection.SelectionPolyLineColor, selection.MultiplePolyLineColorsSelected);

		internal Tuple<LineThickness?, bool> GetLineThicknessState(SelectionInfo selection)
			=> new Tuple<LineThickness?, bool>(selection.SelectionPolyLineThickness, selection.MultiplePolyLineThicknessesSelected);

		internal Tuple<Color?, bool> GetSecondaryLineColorState(SelectionInfo selection)
			=> new Tuple<Color?, bool>(selection.SelectionSurfaceLineColor, selection.MultipleSurfaceLineColorsSelected);

		internal Tuple<LineThickness?, bool> GetSecondaryLineThicknessState(SelectionInfo selection)
			=> new Tuple<LineThickness?, bool>(selection.SelectionSurfaceLineThickness, selection.MultipleSurfaceLineThicknessesSelected);

		internal Tuple<Color?, bool> GetTertiaryColorState(SelectionInfo selection)
			=> new Tuple<Color?, bool>(selection.SelectionContourLineColor, selection.MultipleContourLineColorsSelected);

		internal Tuple<double?, bool> GetDoubleOptionState(SelectionInfo selection)
			=> new Tuple<double?, bool>(selection.SelectionContourInterval, selection.MultipleContourIntervalsSelected);

		internal Tuple<bool?, bool> GetDashEnabledState(SelectionInfo selection)
			=> new Tuple<bool?, bool>(selection.SelectionShowSurfaceTin, selection.MultipleShowSurfaceTinsSelected);
	}
}
