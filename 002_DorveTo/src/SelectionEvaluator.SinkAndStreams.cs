/*
 * Exposes the evaluator's selection state to other components. Selection and display updates come
 * in through the sink methods, run on the object's dispatcher thread and are handed to the change
 * handlers. Every other member returns one of the observable fields the class holds, so each
 * consumer subscribes to that field's single shared stream and not to a new sequence made per
 * call. The many interfaces are all met by these pass-through accessors and add no logic of their
 * own.
 */
using PostSharp.Patterns.Threading;
using System;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Domain.SelectionInfo;
using DorveTo.Core.Common.Toolkit.Color;
using DorveTo.Core.Common.Toolkit.Observable;
using DorveTo.Core.GUI.Service.Contract.Selection;

internal sealed partial class SelectionEvaluator : ISelectionSink, IPropertyObservables, IBooNotifier, IRenderable2, IConnectionStreams, IObservableFlags2, IPlottable, IFlagSource2, IStyleStateSource, IStatusStream, IConnectionState, ISelectionCountProvider, IFlagObservables, IReadinessSource, IColorable, IStatusPing, IStateObservables, IToolPermissions, IStateStreams, ISelectionPolicy, IStateNotifier, IDispatcherObject
{
    /// <summary>
    /// PostSharp's Dispatched aspect runs the call on the dispatcher of this IDispatcherObject, so
    /// OnSelectionChanged always handles the new selection on that thread, even when the sink is
    /// called from a worker.
    /// </summary>
    [Dispatched]
    void ISelectionSink.SetSelection(SelectionInfo selection) => OnSelectionChanged(selection);

    /// <summary>
    /// Gets the same dispatcher marshalling as SetSelection before OnItemDisplayChanged runs. When
    /// both calls are made from one thread, they arrive in that order.
    /// </summary>
    [Dispatched]
    void ISelectionSink.SetDisplayInfo(ItemDisplayInfo displayInfo) => OnItemDisplayChanged(displayInfo);

    /// <summary>
    /// These parameterless accessors return the stored field itself rather than a wrapped or
    /// filtered sequence. Calling one repeatedly yields the same instance, and subscribers see
    /// whatever that field emits.
    /// </summary>
    public IObservable<bool> ObserveFlag01() => canUndoStream;
    public IObservable<ObservableBoolean> ChangedStream() => primaryBooStream;
    public IObservable<ObservableBoolean> SavedStream() => refreshSignals;
    public IObservable<bool> ObserveFlag02() => canRedoStream;
    public IObservable<bool> ObserveFlag03() => canCutStream;
    public IObservable<bool> ObserveFlag04() => canCopyStream;
    public IObservable<bool> ObserveFlag05() => canPasteStream;
    public IObservable<bool> ObserveFlag06() => canDeleteStream;
    public IObservable<bool> ObserveFlag07() => canSelectAllStream;
    public IObservable<bool> ObserveFlag08() => canRotateStream;
    public IObservable<bool> ObserveFlag09() => canMoveStream;
    public IObservable<bool> ObserveFlag10() => canScaleStream;
    public IObservable<bool> ObserveFlag11() => canMirrorStream;
    public IObservable<bool> ObserveFlag12() => flagStream1;
    public IObservable<bool> ObserveFlag13() => canGroupStream;
    public IObservable<bool> ObserveFlag14() => canLockStream;
    /// <summary>
    /// Property streams pair a nullable value with a bool. The value type is nullable, so a null
    /// value can be emitted, and the bool travels alongside it in the same tuple.
    /// </summary>
    public IObservable<Tuple<Color?, bool>> ObserveColorSelection() => fillColorChange;
    public IObservable<Tuple<TextSize?, bool>> ObserveTextSizeSelection() => textSizeChange;
    public IObservable<Tuple<double?, bool>> ObserveValueSelection() => opacityStream;
    public IObservable<bool> ObserveFlag15() => hasFill;
    public IObservable<bool> ObserveFlag16() => hasBorder;
    public IObservable<bool> ObserveFlag17() => flagStream2;
    public IObservable<bool> ObserveFlag18() => canDrawStream;
    public IObservable<bool> ObserveFlag19() => flagStream3;
    public IObservable<bool> ObserveFlag20() => flagStream4;
    public IObservable<bool> ObserveFlag21() => flagStream5;
    public IObservable<bool> ObserveFlag22() => flagStream6;
    public IObservable<bool> ObserveFlag23() => flagStream7;
    public IObservable<bool> ObserveFlag24() => canFlattenStream;
    /// <summary>
    /// These members follow the same pattern under names from other interfaces. Each returns its
    /// own field, and the method name is the only link a caller has to the stream.
    /// </summary>
    public IObservable<bool> CanSelectChanges() => canExportStream;
    public IObservable<bool> IsReadyChanges() => canImportStream;
    public IObservable<bool> ObserveEnabled() => canPrintStream;
    public IObservable<bool> ObserveSelected2() => flagStream8;
    public IObservable<bool> ObserveExpanded() => flagStream9;
    public IObservable<bool> ObserveFocused() => flagStream10;
    public IObservable<Tuple<Color?, bool>> ObserveColor() => borderColorChange;
    public IObservable<Tuple<PointSymbolSize?, bool>> ObserveSymbolSize() => pointSizeStream;
    public IObservable<Tuple<PointSymbolShape?, bool>> ObserveSymbolShape() => pointShapeStream;
    public IObservable<Tuple<Color?, bool>> ObserveFillColor() => colorChange1;
    public IObservable<Tuple<Color?, bool>> ObserveOutlineColor() => colorChange2;
    public IObservable<Tuple<Color?, bool>> ObserveTextColor() => colorChange3;
    /// <summary>
    /// Like the other tuple streams, these emit a nullable value with a flag, here for bool, double
    /// and LineThickness values.
    /// </summary>
    public IObservable<Tuple<bool?, bool>> ObserveBoldFlag() => dashEnabledChange;
    public IObservable<Tuple<bool?, bool>> ObserveItalicFlag() => toggleChange1;
    public IObservable<Tuple<double?, bool>> ObserveOpacity() => valueChange1;
    public IObservable<Tuple<LineThickness?, bool>> ObserveLineThickness() => lineThicknessChange1;
    public IObservable<Tuple<LineThickness?, bool>> ObserveLineWeight() => lineThicknessChange2;
    public IObservable<bool> StatusChanges() => canSmoothStream;
    public IObservable<bool> ObserveVisible() => flagStream11;
    public IObservable<bool> ObserveAllowsEdit() => canOffsetStream;
    public IObservable<bool> ObserveAllowsDelete() => canIntersectStream;
    public IObservable<bool> ObserveAllowsMerge() => flagStream12;

    /// <summary>
    /// Exposed as get-only properties rather than methods. Every read returns the current field
    /// value, so caching the property and reading it again give the same stream.
    /// </summary>
    public IObservable<bool> AllowsExtractBoundary => flagStream13;
    public IObservable<bool> AllowsExtractSurface => flagStream14;
    public IObservable<bool> AllowsTriangulateWithin => flagStream15;
    public IObservable<bool> AllowsCreateWater => allowsCreateWaterStream;
    public IObservable<bool> AllowsExtractPoints => flagStream16;
    public IObservable<bool> AllowsMergePolylines => allowsMergePolylinesStream;
}
