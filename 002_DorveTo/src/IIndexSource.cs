/// <summary>
/// Holds three pieces of state, each readable now through a getter or over time through a matching
/// observable. These are a nullable selected index, a read-only list of selected indices, and an
/// index-to-Color map. SetSelectedIndex accepts null. Colors change per index through SetColor,
/// SetColorForIndex and ClearColor, and ClearColor takes only the index.
/// </summary>
internal interface IIndexSource
{
    System.Nullable<int> GetSelectedIndex();
    System.Collections.Generic.IReadOnlyList<int> GetSelectedIndices();
    System.Collections.Generic.IReadOnlyDictionary<int, DorveTo.Core.Common.Toolkit.Color.Color> GetColorMap();
    System.IObservable<System.Nullable<int>> ObserveSelectedIndex();
    System.IObservable<System.Collections.Generic.IReadOnlyList<int>> ObserveSelectedIndices();
    System.IObservable<System.Collections.Generic.IReadOnlyDictionary<int, DorveTo.Core.Common.Toolkit.Color.Color>> ObserveColorMap();
    void SetSelectedIndex(
        System.Nullable<int> index);
    void SetColor(
        int index,
        DorveTo.Core.Common.Toolkit.Color.Color color);
    void ClearColor(
        int index);
    void SetColorForIndex(
        int index,
        DorveTo.Core.Common.Toolkit.Color.Color color);
}
