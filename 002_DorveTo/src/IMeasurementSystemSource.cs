/// <summary>
/// Provides the nullable UnitSet directly, or as an observable stream of nullable UnitSet values.
/// </summary>
internal interface IMeasurementSystemSource
{
    System.IObservable<System.Nullable<DorveTo.Core.Common.Domain.MeasurementSystem.UnitSet>> ObserveUnitSet();
    System.Nullable<DorveTo.Core.Common.Domain.MeasurementSystem.UnitSet> GetUnitSet();
}
