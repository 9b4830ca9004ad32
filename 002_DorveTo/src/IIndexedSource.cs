/*
 * Integer list with a current index, exposing streams of index changes and int pairs.
 */
using System;
using System.Collections.Generic;

internal interface IIndexedSource
{
    IObservable<int> IndexChanges();

    IObservable<ValueTuple<int, int>> RangeChanges();

    int GetCurrentIndex();

    int GetCount();

    IList<int> GetItems();
}
