/*
 * Exposes the selection evaluator's state as read-only observable streams and turns incoming
 * selection notifications into signal emissions. Each property or method returns a stream held in
 * a field of the class, mostly boolean flags and, in a few cases, a nullable value paired with a
 * bool. OnSelectionChanged first publishes the whole selection inside an action scope. It then
 * forwards the selection's count and single-item display parts. OnItemDisplayChanged feeds only
 * the display part.
 */
using System;
using DorveTo.Core.Common.Toolkit.Observable;
using DorveTo.Core.Data.Base.Disposables.Disposable;

internal sealed partial class SelectionEvaluator :
	ISelectionSink,
	IPropertyObservables,
	IBooNotifier,
	IRenderable2,
	IConnectionStreams,
	IObservableFlags2,
	IPlottable,
	IFlagSource2,
	IStyleStateSource,
	IStatusStream,
	IConnectionState,
	ISelectionCountProvider,
	IFlagObservables,
	IReadinessSource,
	IColorable,
	IStatusPing,
	IStateObservables,
	IToolPermissions,
	IStateStreams,
	ISelectionPolicy,
	IStateNotifier
{
	/// <summary>
	/// Indicates whether the selected data allows the creation of a Boundary design
	/// </summary>
	public IObservable<bool> AllowsConvertToBoundary
	{
		get { return allowsConvertToBoundaryStream; }
	}

	/// <summary>
	/// Like every accessor here, this returns the stored stream object itself rather than building
	/// one per call, so all callers subscribe to the same source and calling it repeatedly creates
	/// no extra state.
	/// </summary>
	public IObservable<bool> AllowsCrossSections
	{
		get { return flagStream17; }
	}

	public IObservable<bool> AllowsConvertToProfile
	{
		get { return flagStream18; }
	}

	public IObservable<bool> ObserveSelected()
	{
		return allowsTextStream;
	}

	public IObservable<bool> ObserveHighlighted()
	{
		return flagStream19;
	}

	public IObservable<bool> ObserveLocked()
	{
		return allowsDimensionStream;
	}

	public IObservable<bool> ObserveReady()
	{
		return allowsHatchStream;
	}

	public IObservable<bool> AllowsParallelLines
	{
		get { return flagStream20; }
	}

	public IObservable<bool> ObserveAllowsSplit()
	{
		return flagStream21;
	}

	public IObservable<bool> ObserveAllowsJoin()
	{
		return flagStream22;
	}

	public IObservable<DorveTo.Core.Common.Domain.SelectionInfo.ItemDisplayInfo> ObserveItemDisplay()
	{
		return itemDisplayStream;
	}

	public IObservable<System.Collections.Generic.List<DorveTo.Core.Common.Domain.SelectionInfo.SelectionCountInfo>> ObserveSelectionCounts()
	{
		return selectionCountStream;
	}

	public IObservable<bool> ObserveBusy()
	{
		return allowsEditStream;
	}

	public IObservable<bool> ObserveConnected()
	{
		return flagStream23;
	}

	public IObservable<bool> IsConnectedStream()
	{
		return flagStream24;
	}

	public IObservable<bool> IsReadyStream()
	{
		return allowsRotateStream;
	}

	public IObservable<bool> IsLoadedChanges()
	{
		return allowsScaleStream;
	}

	public IObservable<bool> IsSavingChanges()
	{
		return allowsMirrorStream;
	}

	public IObservable<bool> AllowsSelectWithin
	{
		get { return allowsSelectWithinStream; }
	}

	public IObservable<bool> ReadyChanges()
	{
		return allowsSelectAllStream;
	}

	public IObservable<bool> ConnectedChanges()
	{
		return flagStream25;
	}

	public IObservable<bool> IsDirtyChanges()
	{
		return allowsUngroupStream;
	}

	public IObservable<bool> IsBusyChanges()
	{
		return flagStream26;
	}

	public IObservable<bool> ObserveFlagA()
	{
		return allowsHideStream;
	}

	public IObservable<bool> ObserveFlagB()
	{
		return allowsLayerStream;
	}

	public IObservable<bool> IsLockedChanges()
	{
		return allowsExportStream;
	}

	public IObservable<bool> IsHiddenChanges()
	{
		return allowsPrintStream;
	}

	/// <summary>
	/// The tuple streams pair a nullable value with a bool; the accessor passes the pair through
	/// untouched, so a null first item reaches subscribers as it is.
	/// </summary>
	public IObservable<System.Tuple<System.Nullable<DorveTo.Core.Common.Toolkit.Color.Color>, bool>> ColorStateChanges()
	{
		return gridColorChange;
	}

	public IObservable<System.Tuple<System.Nullable<DorveTo.Core.Common.Toolkit.Color.Color>, bool>> FillColorStateChanges()
	{
		return secondaryColorStream;
	}

	public IObservable<System.Tuple<System.Nullable<DorveTo.Core.Common.Domain.Drawing.TextSize>, bool>> TextSizeChanges()
	{
		return fontSizeChange;
	}

	public IObservable<System.Tuple<System.Nullable<DorveTo.Core.Common.Domain.Drawing.SlopeMeasurementStyle>, bool>> SlopeStyleChanges()
	{
		return slopeMeasurementStyleStream;
	}

	public IObservable<bool> ObserveFlag()
	{
		return allowsAnnotationStream;
	}

	public IObservable<System.Tuple<System.Nullable<int>, bool>> ObserveNullableIndex()
	{
		return intOptionStream;
	}

	public IObservable<System.Tuple<System.Nullable<bool>, bool>> ObserveNullableFlag()
	{
		return toggleChange2;
	}

	public IObservable<System.Tuple<System.Nullable<int>, bool>> ObserveSecondaryIndex()
	{
		return intOptionStream2;
	}

	public IObservable<bool> GetAllowsLabel()
	{
		return allowsLabelStream;
	}

	public IObservable<System.Tuple<System.Nullable<double>, bool>> GetDoubleOption()
	{
		return angleChange;
	}

	public IObservable<bool> StateChanges()
	{
		return allowsAngleStream;
	}

	/// <summary>
	/// Publishes one selection change across several signals in a fixed order: the whole selection
	/// first, inside the scope, then the count list, then the single-item display info.
	/// </summary>
	private void OnSelectionChanged(DorveTo.Core.GUI.Service.Contract.Selection.SelectionInfo argument)
	{
		// The scope is built from two callbacks, one emitting ObservableBoolean.Default on
		// preSelectSignal and one on postSelectSignal, and the using block ties the scope's
		// lifetime to the selectionInfoSignal push.
		using (ActionScope2.Create( () =>
		                 {
		                 	preSelectSignal.OnNext(ObservableBoolean.Default);
		                 }, () =>
		                 	{
		                 		postSelectSignal.OnNext(ObservableBoolean.Default);
		                 	}
		       ))
		{
			selectionInfoSignal.OnNext(argument);
		}

		// These pushes come after the scope has been disposed, so they fall outside the pre/post
		// bracket.
		selectionCountSignal.OnNext(argument.SelectionCountInfo);
		itemDisplaySignal.OnNext(argument.SingleItemDisplayInfo);
	}

	/// <summary>
	/// Pushes display info onto the same itemDisplaySignal that OnSelectionChanged uses, so display
	/// updates can arrive without a full selection change and without the pre/post signals.
	/// </summary>
	private void OnItemDisplayChanged(DorveTo.Core.Common.Domain.SelectionInfo.ItemDisplayInfo argument)
	{
		itemDisplaySignal.OnNext(argument);
	}
}
