/// <summary>
/// Streams item state as fifteen observables. Four are plain bool streams: enabled, selected,
/// expanded and focused. The other eleven are tuple streams for style, covering colors, symbol size
/// and shape, bold and italic, opacity, and line thickness and weight. Each tuple pairs a nullable
/// value with a bool, so subscribers must read both parts, and a null value is a legal emission.
/// Line thickness and line weight share the LineThickness type but arrive on separate streams.
/// </summary>
internal interface IColorable
{
    System.IObservable<bool> ObserveEnabled();
    System.IObservable<bool> ObserveSelected2();
    System.IObservable<bool> ObserveExpanded();
    System.IObservable<bool> ObserveFocused();
    System.IObservable<System.Tuple<System.Nullable<DorveTo.Core.Common.Toolkit.Color.Color>, bool>> ObserveColor();
    System.IObservable<System.Tuple<System.Nullable<DorveTo.Core.Common.Domain.Drawing.PointSymbolSize>, bool>> ObserveSymbolSize();
    System.IObservable<System.Tuple<System.Nullable<DorveTo.Core.Common.Domain.Drawing.PointSymbolShape>, bool>> ObserveSymbolShape();
    System.IObservable<System.Tuple<System.Nullable<DorveTo.Core.Common.Toolkit.Color.Color>, bool>> ObserveFillColor();
    System.IObservable<System.Tuple<System.Nullable<DorveTo.Core.Common.Toolkit.Color.Color>, bool>> ObserveOutlineColor();
    System.IObservable<System.Tuple<System.Nullable<DorveTo.Core.Common.Toolkit.Color.Color>, bool>> ObserveTextColor();
    System.IObservable<System.Tuple<System.Nullable<bool>, bool>> ObserveBoldFlag();
    System.IObservable<System.Tuple<System.Nullable<bool>, bool>> ObserveItalicFlag();
    System.IObservable<System.Tuple<System.Nullable<double>, bool>> ObserveOpacity();
    System.IObservable<System.Tuple<System.Nullable<DorveTo.Core.Common.Domain.Drawing.LineThickness>, bool>> ObserveLineThickness();
    System.IObservable<System.Tuple<System.Nullable<DorveTo.Core.Common.Domain.Drawing.LineThickness>, bool>> ObserveLineWeight();
}
