using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorveTo.Core.Common.Toolkit.Enum;

/// <summary>
/// Generates point grids inside the selected boundaries: the kinds offered, whether a grid can be
/// made now, and the run with the intervals the user entered.
/// </summary>
internal interface IEnumValueProvider
{
    IObservable<bool> IsEnumLoaded();
    Task<IEnumerable<EnumValueDescription<PointGridKind>>> LoadEnumValues();
    Task SetEnumBounds(PointGridKind gridKind, double horizontalInterval, double verticalInterval, double lowPassInterval, double qPointInterval);
}
