using System;
using System.Collections.Generic;

/// <summary>
/// The terrain states as observables: the sorted id/name list, the current state's id, and
/// whether the states can be edited or are read only.
/// </summary>
internal interface ITerrainStateQueries
{
    IObservable<IReadOnlyList<KeyValuePair<int, string>>> StateItems { get; }

    IObservable<int> CurrentStateId { get; }

    IObservable<bool> IsEditing { get; }

    IObservable<bool> IsReadOnly { get; }
}
