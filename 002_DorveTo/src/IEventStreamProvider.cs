/*
 * Indexed list of named int items with observable streams for value, name, status, detail and
 * boolean changes, next to synchronous queries and edits. Name lookups return int? from FindValue
 * and bool from HasName, so callers handle a missing name themselves. Tuples pair an int with one
 * or two strings.
 */
using System;
using System.Collections.Generic;
using DorveTo.Core.Common.Toolkit.Observable;

internal interface IEventStreamProvider
{
    IObservable<int> ValueChanges();

    IObservable<Tuple<int, string>> NameChanges();

    IObservable<Tuple<int, string>> StatusChanges();

    IObservable<Tuple<int, string, string>> DetailChanges();

    IObservable<ObservableBoolean> BooChanges();

    int GetCount();

    int GetIndex();

    void SetIndex(int index);

    IList<int> GetItems();

    IReadOnlyCollection<int> GetItemSet();

    string GetNameAt(int index);

    int? FindValue(string name);

    bool HasName(string name);

    bool HasIndex(int index);

    int Add(string name);

    void SetNameAt(int index, string name);

    void RemoveAt(int index);
}
