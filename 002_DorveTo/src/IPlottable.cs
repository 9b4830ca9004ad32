/// <summary>
/// Streams ItemDisplayInfo values and lists of SelectionCountInfo as two observables.
/// </summary>
internal interface IPlottable
{
    System.IObservable<DorveTo.Core.Common.Domain.SelectionInfo.ItemDisplayInfo> ObserveItemDisplay();
    System.IObservable<System.Collections.Generic.List<DorveTo.Core.Common.Domain.SelectionInfo.SelectionCountInfo>> ObserveSelectionCounts();
}
