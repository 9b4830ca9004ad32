using System.Collections.Generic;
using DorveTo.Core.Common.Domain.MeasurementSystem;

/// <summary>
/// One state of the profile view, as the profile overlay reports it: the profile line shown (none
/// while the view is off or no line is picked), a profile for each terrain state compared, the
/// terrain states that can still be added, and the length unit of the profiles.
/// </summary>
internal sealed class ItemChange
{
    private readonly List<LayerDescriptor> _layers;

    public ItemChange(int? visualizedProfileItemId, bool selectionChanged, IReadOnlyCollection<string> visibleLabels,
        List<KeyValuePair<int, string>> availableEntries, List<LayerDescriptor> layers, LengthUnit? lengthUnit)
    {
        VisualizedProfileItemId = visualizedProfileItemId;
        SelectionChanged = selectionChanged;
        VisibleLabels = visibleLabels;
        AvailableEntries = availableEntries;
        _layers = layers;
        LengthUnit = lengthUnit;
    }

    public int? VisualizedProfileItemId { get; }

    /// <summary>True when another profile line was picked: the chart then returns to its overview.</summary>
    public bool SelectionChanged { get; }

    public IReadOnlyCollection<string> VisibleLabels { get; }

    public List<KeyValuePair<int, string>> AvailableEntries { get; }

    public LengthUnit? LengthUnit { get; }

    public List<LayerDescriptor> GetLayers() => _layers;
}
