using System.Collections.Generic;
using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.Common.Domain.MeasurementSystem;

/// <summary>
/// The coordinate system input of a raster import step: the offered systems, the chosen one,
/// whether the manual measurement system decides instead, that measurement system, and whether the
/// input was confirmed (the step's flag).
/// </summary>
internal sealed class SurveyDisplaySettings : IFlagProvider
{
    private HorizontalCoordinateSystem selectedCoordinateSystem;
    private bool manualSelection;
    private bool confirmed;

    public List<HorizontalCoordinateSystem> SortedAvailableCoordinateSystems { get; set; }

    public MeasurementSystem? ManuallySelectedMeasurementSystem { get; set; }

    public HorizontalCoordinateSystem GetSelectedCoordinateSystem() => selectedCoordinateSystem;

    public void SetSelectedCoordinateSystem(HorizontalCoordinateSystem value) => selectedCoordinateSystem = value;

    public bool IsMagneticNorthEnabled() => manualSelection;

    public void SetMagneticNorthEnabled(bool value) => manualSelection = value;

    public void SetTrueNorthEnabled(bool value) => confirmed = value;

    public bool IsFlagSet() => confirmed;
}
