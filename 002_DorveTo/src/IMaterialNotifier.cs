/*
 * Observable streams of materials keyed by an int, of colours and of visibility, plus a Refresh
 * call.
 */
using System;
using DorveTo.Core.Common.Domain.Material;
using DorveTo.Core.Common.Toolkit.Color;

interface IMaterialNotifier
{
    IObservable<Tuple<int, Material>> ObserveMaterials();

    IObservable<Color> ObserveColors();

    IObservable<bool> ObserveVisibility();

    void Refresh();
}
