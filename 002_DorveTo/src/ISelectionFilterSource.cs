/*
 * Holds a selection and a filter. The selection can be observed and can be set to a value or to
 * null, while the filter is set and read directly.
 */
using DorveTo.Core.Common.Toolkit.Observable;

interface ISelectionFilterSource {
    System.IObservable<Vector32> SelectionChanges();
    System.IObservable<ObservableBoolean> StateChanges();
    void SetSelection(System.Nullable<Vector32> selection);
    void SetFilter(Selection2 filter);
    Selection2 GetFilter();
}
