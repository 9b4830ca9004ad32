/*
 * Reports, as observable bool streams, which tools are allowed. Edit, delete, merge, split and
 * join are exposed as methods. The boundary, surface, triangulation, water, point, polyline,
 * profile, cross-section and parallel-line permissions are exposed as properties. Both forms
 * return the same IObservable<bool> type.
 */
using System;

internal interface IToolPermissions
{
    IObservable<bool> ObserveAllowsEdit();
    IObservable<bool> ObserveAllowsDelete();
    IObservable<bool> ObserveAllowsMerge();

    /// <summary>
    /// Exposed as properties, but these return the same stream type as the Observe methods.
    /// </summary>
    IObservable<bool> AllowsExtractBoundary { get; }
    IObservable<bool> AllowsExtractSurface { get; }
    IObservable<bool> AllowsTriangulateWithin { get; }
    IObservable<bool> AllowsCreateWater { get; }
    IObservable<bool> AllowsExtractPoints { get; }
    IObservable<bool> AllowsMergePolylines { get; }
    IObservable<bool> AllowsConvertToBoundary { get; }
    IObservable<bool> AllowsCrossSections { get; }
    IObservable<bool> AllowsConvertToProfile { get; }
    IObservable<bool> AllowsParallelLines { get; }

    IObservable<bool> ObserveAllowsSplit();
    IObservable<bool> ObserveAllowsJoin();
}
