/*
 * Holds the reactive state of a sealed class that implements a long list of selection, flag, style
 * and status interfaces. The first five fields are subjects that can take values through OnNext
 * and can also be subscribed to. Every other field is a read-only IObservable that can only be
 * subscribed to. The plain bool streams carry one on or off value each, while the Tuple streams
 * pair a nullable value with a separate bool. Every field is readonly, so each must be assigned in
 * a constructor or field initializer and can't be replaced afterwards.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;

using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Domain.SelectionInfo;
using DorveTo.Core.Common.Toolkit.Observable;

using Color = DorveTo.Core.Common.Toolkit.Color.Color;
using SelectionInfo = DorveTo.Core.GUI.Service.Contract.Selection.SelectionInfo;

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
	/// A value passed to OnNext on these subjects reaches each current subscriber. Whether a
	/// subscriber added later also sees earlier values depends on the concrete subject type
	/// assigned here, such as Subject versus BehaviorSubject.
	/// </summary>
	private readonly ISubject<ObservableBoolean> preSelectSignal;
	private readonly ISubject<ObservableBoolean> postSelectSignal;
	private readonly ISubject<SelectionInfo> selectionInfoSignal;
	private readonly ISubject<ItemDisplayInfo> itemDisplaySignal;
	/// <summary>
	/// Each notification carries a whole List of SelectionCountInfo rather than single entries, so
	/// a subscriber gets the full set of counts in one value.
	/// </summary>
	private readonly ISubject<List<SelectionCountInfo>> selectionCountSignal;
	/// <summary>
	/// From here on the fields are typed only as IObservable. Through these references the class
	/// can subscribe but cannot push values.
	/// </summary>
	private readonly IObservable<bool> canUndoStream;
	private readonly IObservable<ObservableBoolean> primaryBooStream;
	private readonly IObservable<ObservableBoolean> refreshSignals;
	private readonly IObservable<bool> canRedoStream;
	private readonly IObservable<bool> canCutStream;
	private readonly IObservable<bool> canCopyStream;
	private readonly IObservable<bool> canPasteStream;
	private readonly IObservable<bool> canDeleteStream;
	private readonly IObservable<bool> canSelectAllStream;
	private readonly IObservable<bool> canRotateStream;
	private readonly IObservable<bool> canMoveStream;
	private readonly IObservable<bool> canScaleStream;
	private readonly IObservable<bool> canMirrorStream;
	private readonly IObservable<bool> flagStream1;
	private readonly IObservable<bool> canGroupStream;
	private readonly IObservable<bool> canLockStream;
	/// <summary>
	/// Item1 in these pairs is nullable, so a subscriber must handle a null Color, TextSize or
	/// double before treating Item1 as a value. Item2 is always a plain bool.
	/// </summary>
	private readonly IObservable<Tuple<Color?, bool>> fillColorChange;
	private readonly IObservable<Tuple<TextSize?, bool>> textSizeChange;
	private readonly IObservable<Tuple<double?, bool>> opacityStream;
	private readonly IObservable<bool> hasFill;
	private readonly IObservable<bool> hasBorder;
	private readonly IObservable<bool> flagStream2;
	private readonly IObservable<bool> canDrawStream;
	private readonly IObservable<bool> flagStream3;
	private readonly IObservable<bool> flagStream4;
	private readonly IObservable<bool> flagStream5;
	private readonly IObservable<bool> flagStream6;
	private readonly IObservable<bool> flagStream7;
	private readonly IObservable<bool> canFlattenStream;
	private readonly IObservable<bool> canExportStream;
	private readonly IObservable<bool> canImportStream;
	private readonly IObservable<bool> canPrintStream;
	private readonly IObservable<bool> flagStream8;
	private readonly IObservable<bool> flagStream9;
	private readonly IObservable<bool> flagStream10;
	private readonly IObservable<Tuple<Color?, bool>> borderColorChange;
	private readonly IObservable<Tuple<PointSymbolSize?, bool>> pointSizeStream;
	private readonly IObservable<Tuple<PointSymbolShape?, bool>> pointShapeStream;
	private readonly IObservable<Tuple<Color?, bool>> colorChange1;
	private readonly IObservable<Tuple<Color?, bool>> colorChange2;
	private readonly IObservable<Tuple<Color?, bool>> colorChange3;
	/// <summary>
	/// With bool? as Item1, these pairs hold three possible states in Item1 (true, false or null),
	/// alongside the independent Item2 bool.
	/// </summary>
	private readonly IObservable<Tuple<bool?, bool>> dashEnabledChange;
	private readonly IObservable<Tuple<bool?, bool>> toggleChange1;
	private readonly IObservable<Tuple<double?, bool>> valueChange1;
	private readonly IObservable<Tuple<LineThickness?, bool>> lineThicknessChange1;
	private readonly IObservable<Tuple<LineThickness?, bool>> lineThicknessChange2;
	private readonly IObservable<bool> canSmoothStream;
	private readonly IObservable<bool> flagStream11;
	private readonly IObservable<bool> canOffsetStream;
	private readonly IObservable<bool> canIntersectStream;
	private readonly IObservable<bool> flagStream12;
	private readonly IObservable<bool> flagStream13;
	private readonly IObservable<bool> flagStream14;
	private readonly IObservable<bool> flagStream15;
	private readonly IObservable<bool> allowsCreateWaterStream;
	private readonly IObservable<bool> flagStream16;
	private readonly IObservable<bool> allowsMergePolylinesStream;
	private readonly IObservable<bool> allowsConvertToBoundaryStream;
	private readonly IObservable<bool> flagStream17;
	private readonly IObservable<bool> flagStream18;
	private readonly IObservable<bool> allowsTextStream;
	private readonly IObservable<bool> flagStream19;
	private readonly IObservable<bool> allowsDimensionStream;
	private readonly IObservable<bool> allowsHatchStream;
	private readonly IObservable<bool> flagStream20;
	private readonly IObservable<bool> flagStream21;
	private readonly IObservable<bool> flagStream22;
	/// <summary>
	/// These two streams carry the same element types as itemDisplaySignal and
	/// selectionCountSignal, so the same subscriber code can consume either the subject or the
	/// stream.
	/// </summary>
	private readonly IObservable<ItemDisplayInfo> itemDisplayStream;
	private readonly IObservable<List<SelectionCountInfo>> selectionCountStream;
	private readonly IObservable<bool> allowsEditStream;
	private readonly IObservable<bool> flagStream23;
	private readonly IObservable<bool> flagStream24;
	private readonly IObservable<bool> allowsRotateStream;
	private readonly IObservable<bool> allowsScaleStream;
	private readonly IObservable<bool> allowsMirrorStream;
	private readonly IObservable<bool> allowsSelectWithinStream;
	private readonly IObservable<bool> allowsSelectAllStream;
	private readonly IObservable<bool> flagStream25;
	private readonly IObservable<bool> allowsUngroupStream;
	private readonly IObservable<bool> flagStream26;
	private readonly IObservable<bool> allowsHideStream;
	private readonly IObservable<bool> allowsLayerStream;
	private readonly IObservable<bool> allowsExportStream;
	private readonly IObservable<bool> allowsPrintStream;
	private readonly IObservable<Tuple<Color?, bool>> gridColorChange;
	private readonly IObservable<Tuple<Color?, bool>> secondaryColorStream;
	private readonly IObservable<Tuple<TextSize?, bool>> fontSizeChange;
	private readonly IObservable<Tuple<SlopeMeasurementStyle?, bool>> slopeMeasurementStyleStream;
	private readonly IObservable<bool> allowsAnnotationStream;
	/// <summary>
	/// As with the other tuples, Item1 may be null here, so check HasValue before using the
	/// integer.
	/// </summary>
	private readonly IObservable<Tuple<int?, bool>> intOptionStream;
	private readonly IObservable<Tuple<bool?, bool>> toggleChange2;
	private readonly IObservable<Tuple<int?, bool>> intOptionStream2;
	private readonly IObservable<bool> allowsLabelStream;
	private readonly IObservable<Tuple<double?, bool>> angleChange;
	/// <summary>
	/// An IObservable exposes no current value, so code that needs the latest value of this flag
	/// has to subscribe and keep what it receives.
	/// </summary>
	private readonly IObservable<bool> allowsAngleStream;
}
