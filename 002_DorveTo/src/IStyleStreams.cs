/*
 * Publishes style data as observables: int-keyed label and material lists, a count, two colours, a
 * name and visibility.
 */
using System;
using System.Collections.Generic;
using DorveTo.Core.Common.Domain.Material;
using DorveTo.Core.Common.Toolkit.Color;

internal interface IStyleStreams
{
    /// <summary>
    /// Each emitted value is a whole read-only list of int-keyed pairs, not a single change.
    /// </summary>
    IObservable<IReadOnlyList<KeyValuePair<int, string>>> LabelsStream();
    IObservable<IReadOnlyList<KeyValuePair<int, Material>>> MaterialsStream();
    IObservable<int> CountStream();
    IObservable<Color> ColorStream();
    IObservable<string> NameStream();
    IObservable<bool> VisibilityStream();
    IObservable<Color> BackgroundColorStream();
}
