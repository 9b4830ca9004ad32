/*
 * Turns a measurement-system choice into a unit set: reads pass the source's unit-set stream
 * through unchanged, and writes look up the system's default unit set and hand it to the settable
 * target.
 */
using System;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.MeasurementSystem;

internal sealed class MeasurementUnitSetBinder : IUnitSettings
{
    private readonly IUnitSettable unitSettable;
    private readonly IObservable<UnitSet?> unitSets;

    public MeasurementUnitSetBinder(IMeasurementSystemSource measurementSystemSource, IUnitSettable unitSettable)
    {
        this.unitSettable = unitSettable;
        this.unitSets = measurementSystemSource.ObserveUnitSet();
    }

    IObservable<UnitSet?> IUnitSettings.ObserveUnitSet() => this.unitSets;

    Task IUnitSettings.SetMeasurementSystem(MeasurementSystem? measurementSystem)
    {
        // A null system clears the unit set by passing null on, rather than picking any default.
        UnitSet? unitSet = measurementSystem.HasValue
            ? MeasurementSystemFacade.GetDefaultUnitSet(measurementSystem.Value)
            : default(UnitSet?);

        this.unitSettable.SetUnitSet(unitSet);
        return Task.CompletedTask;
    }
}
