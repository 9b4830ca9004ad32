using System;
using DorveTo.Core.Common.Domain.Drawing;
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
	}
}
