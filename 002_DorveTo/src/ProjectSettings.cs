/*
 * Holds a project's display and coordinate settings. The four display flags can be changed through
 * Get/Set pairs, and the constructor seeds them through those setters. The coordinate system,
 * source bytes, auto-detect flag, manually selected measurement system and legacy-format flag are
 * fixed at construction and only read back.
 */
using System.Collections.Generic;
using DorveTo.Core.Common.Domain.CoordinateSystem;

internal sealed class ProjectSettings
{
    private bool showGrid;
    private bool showLabels;
    private bool showNorthArrow;
    private bool showScale;
    private readonly HorizontalCoordinateSystem coordinateSystem;
    /// <summary>
    /// Stored by reference, not copied: GetSourceBytes returns this same list, so changes made
    /// through either reference show up in both.
    /// </summary>
    private readonly List<byte> sourceBytes;
    private readonly bool autoDetectEnabled;
    /// <summary>
    /// May be null; it is stored independently of autoDetectEnabled, and nothing here ties the two
    /// values together.
    /// </summary>
    private readonly DorveTo.Core.Common.Domain.MeasurementSystem.MeasurementSystem? manuallySelectedMeasurementSystem;
    private readonly bool legacyFormat;

    public ProjectSettings(bool showGrid, bool showLabels, bool showNorthArrow, bool showScale, HorizontalCoordinateSystem coordinateSystem, List<byte> sourceBytes, bool autoDetectEnabled, DorveTo.Core.Common.Domain.MeasurementSystem.MeasurementSystem? manuallySelectedMeasurementSystem, bool legacyFormat)
    {
        // The display flags go through their setters, while the readonly fields must be assigned
        // directly because they can only be set in the constructor.
        SetShowGrid(showGrid);
        SetShowLabels(showLabels);
        SetShowNorthArrow(showNorthArrow);
        SetShowScale(showScale);
        this.legacyFormat = legacyFormat;
        this.coordinateSystem = coordinateSystem;
        this.sourceBytes = sourceBytes;
        this.autoDetectEnabled = autoDetectEnabled;
        this.manuallySelectedMeasurementSystem = manuallySelectedMeasurementSystem;
    }

    public bool GetShowGrid()
    {
        return showGrid;
    }

    public void SetShowGrid(bool value)
    {
        showGrid = value;
    }

    public bool GetShowLabels()
    {
        return showLabels;
    }

    public void SetShowLabels(bool value)
    {
        showLabels = value;
    }

    public bool GetShowNorthArrow()
    {
        return showNorthArrow;
    }

    public void SetShowNorthArrow(bool value)
    {
        showNorthArrow = value;
    }

    public bool GetShowScale()
    {
        return showScale;
    }

    public void SetShowScale(bool value)
    {
        showScale = value;
    }

    public HorizontalCoordinateSystem GetCoordinateSystem()
    {
        return coordinateSystem;
    }

    public List<byte> GetSourceBytes()
    {
        return sourceBytes;
    }

    public bool IsAutoDetectEnabled()
    {
        return autoDetectEnabled;
    }

    public DorveTo.Core.Common.Domain.MeasurementSystem.MeasurementSystem? ManuallySelectedMeasurementSystem
    {
        get { return manuallySelectedMeasurementSystem; }
    }

    public bool IsLegacyFormat()
    {
        return legacyFormat;
    }
}
