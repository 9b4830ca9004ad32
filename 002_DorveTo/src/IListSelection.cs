/*
 * Named list with selection and a focus index. It reports the selected count and indices and
 * streams selection and index changes. It looks names up through FindIndex, returning int?, and
 * IndexOfName, returning plain int, so callers must handle each return form separately.
 */
using System;
using System.Collections.Generic;
using DorveTo.Core.Common.Toolkit.Observable;

internal interface IListSelection
{
    int GetSelectedCount();

    IObservable<ObservableBoolean> SelectionChanges();

    IObservable<int> IndexChanges();

    bool HasSelection();

    string GetNameAt(int index);

    bool IsSelectedAt(int index);

    bool HasName(string name);

    int? FindIndex(string name);

    int GetFocusIndex();

    void SetFocusIndex(int index);

    int IndexOfName(string name);

    void SetNameAt(int index, string name);

    void SelectAt(int index);

    IList<int> GetSelectedIndices();

    void SetMultiSelect(bool multiSelect);
}
