/*
 * Keeps a core unit set and a display unit set for a document, and converts and formats numeric
 * values between them. The core set comes from the measurement system of the document's horizontal
 * coordinate system. Each time the document model reports a coordinate system change, the core set
 * is recomputed and passed to ApplyUnitSet. ApplyUnitSet adjusts the volume unit and decimal
 * accuracy, stores the result as the display set, and pushes it to observers. Callers can also
 * replace the display set through IUnitSettable without changing the core set. The file also
 * declares three module-level attributes, each holding a single integer.
 */
using System;
using System.Reactive.Subjects;
using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Facade;

/// <summary>
/// Core values are what the model stores, and display values are what the user sees. Every
/// conversion below goes in one of these two directions.
/// </summary>
internal sealed class UnitSetTracker : IUnitSettings2, IMeasurementSystemSource, IUnitSettable
{
    /// <summary>
    /// Lazily filled by GetDecimalPlaces and then reused for the life of the instance.
    /// </summary>
    private int? decimalPlaces;

    /// <summary>
    /// Null when there is no coordinate system or its horizontal system has no measurement system.
    /// </summary>
    private UnitSet? coreUnitSet;

    /// <summary>
    /// The last value passed to ApplyUnitSet, after that method's adjustments.
    /// </summary>
    private UnitSet? displayUnitSet;

    /// <summary>
    /// A plain Rx Subject does not replay, so a subscriber only receives unit sets applied after it
    /// subscribes.
    /// </summary>
    private readonly ISubject<UnitSet?> unitSetSubject = new Subject<UnitSet?>();

    /// <summary>
    /// Typed as IObservable, so ObserveUnitSet hands out a subscription surface rather than the
    /// subject type.
    /// </summary>
    private readonly IObservable<UnitSet?> unitSetObservable;

    public UnitSetTracker(IDocumentModel patchConstructorParameter)
    {
        unitSetObservable = unitSetSubject;
        // Both sets start null. The null emitted here reaches no one, because nothing can have
        // subscribed yet.
        SetCoreUnitSet(null);
        ApplyUnitSet(null);
        // From here on, every coordinate system change overwrites both the core and the display
        // set.
        patchConstructorParameter.ForCoordinateSystemChanged().Subscribe(OnCoordinateSystemChanged);
    }

    /// <summary>
    /// Returns the core set, while GetUnitSet returns the display set.
    /// </summary>
    public UnitSet? GetUnitSet2() => coreUnitSet;

    private void SetCoreUnitSet(UnitSet? patchPropertyValue) => coreUnitSet = patchPropertyValue;

    public UnitSet? GetUnitSet() => displayUnitSet;

    private void SetDisplayUnitSet(UnitSet? patchPropertyValue) => displayUnitSet = patchPropertyValue;

    public IObservable<UnitSet?> ObserveUnitSet() => unitSetObservable;

    /// <summary>
    /// Falls back on the core set, not the display set, and uses the metric default when no core
    /// set exists.
    /// </summary>
    public UnitSet GetUnitSetOrDefault() => GetUnitSet2()
                                            ?? MeasurementSystemFacade.GetDefaultUnitSet(MeasurementSystem.Metric);

    /// <summary>
    /// The "N" fallback is the standard numeric format, which takes its decimal digit count from
    /// the UI culture.
    /// </summary>
    private string GetNumberFormat() => GetUnitSet()?.NumberFormat
                                        ?? "N";

    /// <summary>
    /// Changes only the display side, so core-to-display conversions now use this set. The next
    /// coordinate system change replaces it with one built from the core set.
    /// </summary>
    void IUnitSettable.SetUnitSet(UnitSet? patchValue) => ApplyUnitSet(patchValue);

    /// <summary>
    /// Display to core: the display unit is passed first and the core unit second. If either set is
    /// null, the value comes back unchanged.
    /// </summary>
    double IUnitSettings2.
        LengthToCore(double displayUnitValue) => GetUnitSet2() == null ||
                                             GetUnitSet() == null
            ? displayUnitValue
            : MeasurementSystemHelper.ConvertTo(
                GetUnitSet().Value.LengthUnit,
                GetUnitSet2().Value.LengthUnit,
                displayUnitValue);

    double IUnitSettings2.
        VelocityToCore(double displayUnitValue) => GetUnitSet2() == null ||
                                           GetUnitSet() == null
            ? displayUnitValue
            : MeasurementSystemHelper.ConvertTo(
                GetUnitSet().Value.VelocityUnit,
                GetUnitSet2().Value.VelocityUnit,
                displayUnitValue);

    /// <summary>
    /// Core to display: the argument order is the reverse of LengthToCore.
    /// </summary>
    double IUnitSettings2.
        LengthToDisplay(double coreUnitValue) => GetUnitSet2() == null ||
                                               GetUnitSet() == null
            ? coreUnitValue
            : MeasurementSystemHelper.ConvertTo(
                GetUnitSet2().Value.LengthUnit,
                GetUnitSet().Value.LengthUnit,
                coreUnitValue);

    /// <summary>
    /// Same pattern for area, with core as the source unit.
    /// </summary>
    double IUnitSettings2.
        AreaToDisplay(double coreUnitValue) => GetUnitSet2() == null ||
                                               GetUnitSet() == null
            ? coreUnitValue
            : MeasurementSystemHelper.ConvertTo(
                GetUnitSet2().Value.AreaUnit,
                GetUnitSet().Value.AreaUnit,
                coreUnitValue);

    double IUnitSettings2.
        AreaToCore(double displayUnitValue) => GetUnitSet2() == null ||
                                            GetUnitSet() == null
            ? displayUnitValue
            : MeasurementSystemHelper.ConvertTo(
                GetUnitSet().Value.AreaUnit,
                GetUnitSet2().Value.AreaUnit,
                displayUnitValue);

    double IUnitSettings2.
        VolumeToDisplay(double coreUnitValue) => GetUnitSet2() == null ||
                                          GetUnitSet() == null
            ? coreUnitValue
            : MeasurementSystemHelper.ConvertTo(
                GetUnitSet2().Value.VolumeUnit,
                GetUnitSet().Value.VolumeUnit,
                coreUnitValue);

    /// <summary>
    /// Same pattern for density. The to-core counterpart below swaps the two units.
    /// </summary>
    double IUnitSettings2.
        DensityToDisplay(double coreUnitValue) => GetUnitSet2() == null ||
                                              GetUnitSet() == null
            ? coreUnitValue
            : MeasurementSystemHelper.ConvertTo(
                GetUnitSet2().Value.DensityUnit,
                GetUnitSet().Value.DensityUnit,
                coreUnitValue);

    double IUnitSettings2.
        DensityToCore(double displayUnitValue) => GetUnitSet2() == null ||
                                            GetUnitSet() == null
            ? displayUnitValue
            : MeasurementSystemHelper.ConvertTo(
                GetUnitSet().Value.DensityUnit,
                GetUnitSet2().Value.DensityUnit,
                displayUnitValue);

    /// <summary>
    /// Converts from core to display units, formats with the display set's number format in the UI
    /// culture, then appends a space and the unit abbreviation. With no display set, the value is
    /// not converted and the null abbreviation concatenates as empty, so the text ends with the
    /// trailing space.
    /// </summary>
    string IUnitSettings2.
        FormatLength(double coreUnitValue) => ((IUnitSettings2) this).
                                              LengthToDisplay(coreUnitValue).
                                              ToString(
                                                  GetNumberFormat(),
                                                  CultureService.GetUiCulture()) +
                                              " " +
                                              GetUnitSet()?.LengthUnit.Abbreviation();

    string IUnitSettings2.
        FormatArea(double coreUnitValue) => ((IUnitSettings2) this).
                                            AreaToDisplay(coreUnitValue).
                                            ToString(
                                                GetNumberFormat(),
                                                CultureService.GetUiCulture()) +
                                            " " +
                                            GetUnitSet()?.AreaUnit.Abbreviation();

    string IUnitSettings2.
        FormatVolume(double coreUnitValue) => ((IUnitSettings2) this).
                                              VolumeToDisplay(coreUnitValue).
                                              ToString(
                                                  GetNumberFormat(),
                                                  CultureService.GetUiCulture()) +
                                              " " +
                                              GetUnitSet()?.VolumeUnit.Abbreviation();

    /// <summary>
    /// A null coordinate system, or a horizontal system without a measurement system, gives a null
    /// core set. ApplyUnitSet then clears the display set and emits null.
    /// </summary>
    private void OnCoordinateSystemChanged(CompoundCoordinateSystem compoundCs)
    {
        SetCoreUnitSet(compoundCs == null || !compoundCs.HorizontalCs.MeasurementSystem.HasValue
            ? null
            : MeasurementSystemFacade.GetDefaultUnitSet(compoundCs.HorizontalCs.MeasurementSystem.Value));

        // Rebuilds the display set from the new core set, discarding any set supplied through
        // IUnitSettable.
        ApplyUnitSet(GetUnitSet2());
    }

    /// <summary>
    /// Anything other than true from the setting gives 2, and the first answer is cached, so later
    /// changes to the setting are not seen.
    /// </summary>
    private int GetDecimalPlaces()
    {
        if (decimalPlaces == null)
        {
            var result =
                SpecialSettingsHelper.GetThreeDecimals() ==
                true
                    ? 3
                    : 2;

            decimalPlaces = result;
        }

        return decimalPlaces.Value;
    }

    /// <summary>
    /// Null passes straight through. For ImperialUS the volume unit becomes AcreFoot, for
    /// ImperialIntl it becomes FluidOunce, and Metric keeps its own volume unit. All three are
    /// rebuilt with the decimal accuracy as the last argument. Any other measurement system is
    /// stored unchanged, without that accuracy.
    /// </summary>
    private void ApplyUnitSet(UnitSet? patchValue)
    {
        if (patchValue != null)
        {
            // Only read when a set is present, so a null apply never triggers the settings lookup.
            var accuracy =
                GetDecimalPlaces();

            if (patchValue.Value.
                MeasurementSystem ==
                MeasurementSystem.
                    ImperialUS)
            {
                patchValue =
                    new UnitSet(
                        patchValue.
                            Value.
                            MeasurementSystem,
                        patchValue.
                            Value.
                            LengthUnit,
                        patchValue.
                            Value.
                            AreaUnit,
                        VolumeUnit.
                            AcreFoot,
                        patchValue.
                            Value.
                            VelocityUnit,
                        patchValue.
                            Value.
                            MassUnit,
                        patchValue.
                            Value.
                            DensityUnit,
                        accuracy);
            }

            else if (patchValue.Value.
                         MeasurementSystem ==
                     MeasurementSystem.
                         ImperialIntl)
            {
                patchValue =
                    new UnitSet(
                        patchValue.
                            Value.
                            MeasurementSystem,
                        patchValue.
                            Value.
                            LengthUnit,
                        patchValue.
                            Value.
                            AreaUnit,
                        VolumeUnit.
                            FluidOunce,
                        patchValue.
                            Value.
                            VelocityUnit,
                        patchValue.
                            Value.
                            MassUnit,
                        patchValue.
                            Value.
                            DensityUnit,
                        accuracy);
            }

            else if (patchValue.Value.
                         MeasurementSystem ==
                     MeasurementSystem.
                         Metric)
            {
                // Metric is rebuilt only so that it carries the accuracy value. Its units are
                // copied as they are.
                patchValue =
                    new UnitSet(
                        patchValue.
                            Value.
                            MeasurementSystem,
                        patchValue.
                            Value.
                            LengthUnit,
                        patchValue.
                            Value.
                            AreaUnit,
                        patchValue.
                            Value.
                            VolumeUnit,
                        patchValue.
                            Value.
                            VelocityUnit,
                        patchValue.
                            Value.
                            MassUnit,
                        patchValue.
                            Value.
                            DensityUnit,
                        accuracy);
            }
        }

        // Stored before emitting, so a subscriber calling GetUnitSet inside its handler sees the
        // new set.
        SetDisplayUnitSet(patchValue);
        unitSetSubject.OnNext(patchValue);
    }
}

/// <summary>
/// Can be applied once per module and carries one integer, which is set only through the
/// constructor.
/// </summary>
[AttributeUsageAttribute(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
[ModuleMarker]
internal sealed class ModulePriorityAttribute : Attribute
{
    public readonly int Priority;
    public ModulePriorityAttribute(int aggregatable) => this.
        Priority = aggregatable;
}

/// <summary>
/// Same shape as ModulePriorityAttribute, holding a revision number instead.
/// </summary>
[AttributeUsageAttribute(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
[ModuleMarker]
internal sealed class ModuleRevisionAttribute2 : Attribute
{
    public readonly int Revision;
    public ModuleRevisionAttribute2(int aggregatable) => this.
        Revision = aggregatable;
}

/// <summary>
/// Same shape again, holding a sequence number.
/// </summary>
[AttributeUsageAttribute(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
[ModuleMarker]
internal sealed class ModuleSequenceAttribute : Attribute
{
    public readonly int Sequence;
    public ModuleSequenceAttribute(int aggregatable) => this.
        Sequence = aggregatable;
}
