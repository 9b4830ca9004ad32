using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.Common.Domain.MeasurementSystem;

/// <summary>
/// The answer of the import coordinate system dialog: the chosen system, whether the user chose
/// "don't know" (then the manual measurement system decides), that measurement system, and
/// whether the dialog was confirmed.
/// </summary>
internal sealed class CoordinateImportResult
{
    private readonly HorizontalCoordinateSystem selectedCoordinateSystem;
    private readonly bool manualSelection;
    private readonly bool confirmed;

    public CoordinateImportResult(HorizontalCoordinateSystem selectedCoordinateSystem, bool manualSelection, MeasurementSystem? manuallySelectedMeasurementSystem, bool confirmed)
    {
        this.selectedCoordinateSystem = selectedCoordinateSystem;
        this.manualSelection = manualSelection;
        ManuallySelectedMeasurementSystem = manuallySelectedMeasurementSystem;
        this.confirmed = confirmed;
    }

    public MeasurementSystem? ManuallySelectedMeasurementSystem { get; }

    public HorizontalCoordinateSystem GetSelectedCoordinateSystem() => selectedCoordinateSystem;

    public bool IsMagneticNorthEnabled() => manualSelection;

    public bool IsTrueNorthEnabled() => confirmed;
}
