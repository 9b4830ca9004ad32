/// <summary>
/// Observable streams of style state. Lock and hidden are plain flags; color, fill color, text size
/// and slope style each arrive as a pair of a nullable value and a bool.
/// </summary>
interface IStyleStateSource {
    System.IObservable<bool> IsLockedChanges();
    System.IObservable<bool> IsHiddenChanges();
    /// <summary>
    /// Item1 may be null, and the bool travels in Item2.
    /// </summary>
    System.IObservable<System.Tuple<System.Nullable<DorveTo.Core.Common.Toolkit.Color.Color>, bool>> ColorStateChanges();
    System.IObservable<System.Tuple<System.Nullable<DorveTo.Core.Common.Toolkit.Color.Color>, bool>> FillColorStateChanges();
    System.IObservable<System.Tuple<System.Nullable<DorveTo.Core.Common.Domain.Drawing.TextSize>, bool>> TextSizeChanges();
    System.IObservable<System.Tuple<System.Nullable<DorveTo.Core.Common.Domain.Drawing.SlopeMeasurementStyle>, bool>> SlopeStyleChanges();
}
