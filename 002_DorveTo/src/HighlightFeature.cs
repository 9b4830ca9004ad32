using System.Collections.Generic;

/// <summary>
/// A volume measured over an outline against a reference: either a surface or a terrain state.
/// </summary>
internal interface HighlightFeature : IVisibleItem, IPropertyProvider, IStyleOverride
{
    ReadOnlyPointList GetOutline();

    /// <summary>
    /// True when the reference is a surface rather than a terrain state.
    /// </summary>
    bool HasSurface();

    /// <summary>
    /// The reference surface; null when the reference is a terrain state.
    /// </summary>
    Surface2 GetSurface();

    /// <summary>
    /// The reference terrain state; null when there is none.
    /// </summary>
    int? GetReferenceStateId();

    /// <summary>
    /// The measured volumes, one record for each pair of terrain states.
    /// </summary>
    IReadOnlyList<MeasurementRecord2> GetRecords();

    int? GetLayerIndex();

    int GetSelectionKey();

    bool ShowsVolume();
}
