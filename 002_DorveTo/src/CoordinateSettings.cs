/*
 * Stores four coordinate and measurement settings given to the constructor and returns each
 * unchanged through getters. Nothing is computed or validated, so a null list or a null
 * measurement system passes straight through.
 */
using System.Collections.Generic;

using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.Common.Domain.MeasurementSystem;

internal sealed class CoordinateSettings
{
    private readonly HorizontalCoordinateSystem CurrentCoordinateSystem;
    private readonly List<HorizontalCoordinateSystem> overrideListOfCoordinateSystems;
    private readonly bool mapProjectionIsAvailable;
    private readonly MeasurementSystem? selectedMeasurementSystem;

    public CoordinateSettings(HorizontalCoordinateSystem currentCoordinateSystem,
        List<HorizontalCoordinateSystem> overrideListOfCoordinateSystems, bool mapProjectionIsAvailable,
        MeasurementSystem? selectedMeasurementSystem)
    {
        this.CurrentCoordinateSystem = currentCoordinateSystem;
        this.overrideListOfCoordinateSystems = overrideListOfCoordinateSystems;
        this.mapProjectionIsAvailable = mapProjectionIsAvailable;
        this.selectedMeasurementSystem = selectedMeasurementSystem;
    }

    public HorizontalCoordinateSystem GetDefaultCoordinateSystem()
    {
        return CurrentCoordinateSystem;
    }

    /// <summary>
    /// Returns the same list object passed to the constructor, not a copy, and applies no ordering
    /// of its own. A caller that modifies it changes what every later caller sees.
    /// </summary>
    public List<HorizontalCoordinateSystem> SortedAvailableCoordinateSystems { get => overrideListOfCoordinateSystems; }
    /// <summary>
    /// Returns the constructor's mapProjectionIsAvailable flag exactly as given.
    /// </summary>
    public bool IsManualSelection() {
        return mapProjectionIsAvailable;
    }
    /// <summary>
    /// Null when the constructor received no measurement system.
    /// </summary>
    public MeasurementSystem? ManuallySelectedMeasurementSystem
    {
        get
        {
            return selectedMeasurementSystem;
        }
    }
}
