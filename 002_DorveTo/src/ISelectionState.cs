using System;
using System.Collections.Generic;

/// <summary>
/// What the pointer has picked on the map: the selected items and the snapped point, as values and
/// as streams.
/// </summary>
internal interface ISelectionState
{
    IObservable<ISet<IFlagProvider2>> SelectedSetStream();

    IObservable<IReadOnlyList<ISelectableItem>> SelectedListStream();

    IObservable<Vector32?> SelectedKflStream();

    IObservable<Measurement2?> SelectedJnaStream();

    /// <summary>
    /// The snapped point under the pointer; null when there is none.
    /// </summary>
    Vector32? GetSelectedKfl();

    Measurement2? GetSelectedJna();

    IReadOnlyList<ISelectableItem> GetSelectedList();

    /// <summary>
    /// The 3D point that a map point resolves to.
    /// </summary>
    Vector32 FindSelectedItem(Point2D p);

    void SetSelectionEnabled(bool enabled);

    double ScaleSelection(double value);

    Vector32? SelectByHit(LineSegment segment);

    Vector32? SelectWithState(Measurement2 point, bool state);
}
