/*
 * Sets an optional UnitSet; the parameter is nullable, so null can be passed.
 */
using DorveTo.Core.Common.Domain.MeasurementSystem;

internal interface IUnitSettable
{
    void SetUnitSet(UnitSet? unitSet);
}
