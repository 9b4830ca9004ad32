/*
 * Holds survey display and computation options as plain fields with get and set pairs. These cover
 * correction flags, grid and label switches, the chosen horizontal coordinate system with its
 * sorted alternatives, an optional manually chosen measurement system, and per-code counts with a
 * set of excluded codes. No setter validates or reacts to its value, and none of them touches the
 * dirty flag, which changes only through SetDirty. Callers that see the settings through
 * IFlagProvider read only that dirty flag.
 */
using System;

/// <summary>
/// Serializable covers every field, so any collections assigned here must themselves be
/// serializable when the object is serialized.
/// </summary>
[Serializable]
internal sealed class SurveySettings : IFlagProvider {
    private bool refractionEnabled;
    private bool magneticEnabled;
    private bool tiltCorrected;
    private bool showGrid;
    private bool showLabels;
    private DorveTo.Core.Common.Domain.CoordinateSystem.HorizontalCoordinateSystem horizontalSystem;
    private System.Collections.Generic.IReadOnlyList<DorveTo.Core.Common.Domain.CoordinateSystem.HorizontalCoordinateSystem> sortedAvailableCoordinateSystems;
    private bool dirty;
    private bool autoSelect;
    private System.Nullable<DorveTo.Core.Common.Domain.MeasurementSystem.MeasurementSystem> manuallySelectedMeasurementSystem;
    private bool snapToGrid;
    /// <summary>
    /// Maps each byte code to a long count; it stays null until SetCountsByCode is called.
    /// </summary>
    private System.Collections.Generic.IReadOnlyDictionary<byte, long> countsByCode;
    /// <summary>
    /// Kept separate from countsByCode, so a code can be excluded whether or not it has a count.
    /// </summary>
    private System.Collections.Generic.ISet<byte> excludedCodes;

    public bool GetRefractionEnabled() {
        return refractionEnabled;
    }
    public void SetRefractionEnabled(bool value) {
        refractionEnabled = value;
    }
    public bool GetMagneticEnabled() {
        return magneticEnabled;
    }
    public void SetMagneticEnabled(bool value) {
        magneticEnabled = value;
    }
    public bool GetTiltCorrected() {
        return tiltCorrected;
    }
    public void SetTiltCorrected(bool value) {
        tiltCorrected = value;
    }
    public bool GetShowGrid() {
        return showGrid;
    }
    public void SetShowGrid(bool value) {
        showGrid = value;
    }
    public bool GetShowLabels() {
        return showLabels;
    }
    public void SetShowLabels(bool value) {
        showLabels = value;
    }
    public DorveTo.Core.Common.Domain.CoordinateSystem.HorizontalCoordinateSystem GetHorizontalSystem() {
        return horizontalSystem;
    }
    public void SetHorizontalSystem(DorveTo.Core.Common.Domain.CoordinateSystem.HorizontalCoordinateSystem value) {
        horizontalSystem = value;
    }
    public System.Collections.Generic.IReadOnlyList<DorveTo.Core.Common.Domain.CoordinateSystem.HorizontalCoordinateSystem> SortedAvailableCoordinateSystems {
        get {
            return sortedAvailableCoordinateSystems;
        }
        set {
            sortedAvailableCoordinateSystems = value;
        }
    }
    /// <summary>
    /// This explicit implementation is reachable only through an IFlagProvider reference, where it
    /// reports the dirty flag.
    /// </summary>
    bool IFlagProvider.IsFlagSet() {
        return GetDirty();
    }
    public bool GetDirty() {
        return dirty;
    }
    public void SetDirty(bool value) {
        dirty = value;
    }
    public bool GetAutoSelect() {
        return autoSelect;
    }
    public void SetAutoSelect(bool value) {
        autoSelect = value;
    }
    /// <summary>
    /// Null until something is assigned; the value is not checked against autoSelect.
    /// </summary>
    public System.Nullable<DorveTo.Core.Common.Domain.MeasurementSystem.MeasurementSystem> ManuallySelectedMeasurementSystem {
        get {
            return manuallySelectedMeasurementSystem;
        }
        set {
            manuallySelectedMeasurementSystem = value;
        }
    }
    public bool GetSnapToGrid() {
        return snapToGrid;
    }
    public void SetSnapToGrid(bool value) {
        snapToGrid = value;
    }
    public System.Collections.Generic.IReadOnlyDictionary<byte, long> GetCountsByCode() {
        return countsByCode;
    }
    /// <summary>
    /// Stores the caller's reference as is, so later changes to a mutable dictionary behind it show
    /// up here.
    /// </summary>
    public void SetCountsByCode(System.Collections.Generic.IReadOnlyDictionary<byte, long> _value) {
        countsByCode = _value;
    }
    public System.Collections.Generic.ISet<byte> GetExcludedCodes() {
        return excludedCodes;
    }
    public void SetExcludedCodes(System.Collections.Generic.ISet<byte> value) {
        excludedCodes = value;
    }
}
