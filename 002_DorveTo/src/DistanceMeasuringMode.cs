/*
 * Measures distances by setting three hooks of MeasurementToolBase: the Distance text style kind,
 * single-point rather than two-point mode, and the DistanceMeasuring input mode.
 */
using DorveTo.Core.Common.Domain.Input;

internal sealed class DistanceMeasuringMode : MeasurementToolBase
{
    /// <summary>
    /// All dependencies are passed straight to the base class. This type keeps no state of its own.
    /// </summary>
    public DistanceMeasuringMode(IServiceLocator serviceLocator, IUnitSettings2 unitSettings, DrawingStyle applicationPreferences, IObjectSource userInteractionProcessor, IListSelection listSelection, IProjectItemNamer projectItemNamer, IItemFactory itemFactory, ILabelBuilder labelBuilder, IDirtyState snappingState, IEventStreamProvider eventStreamProvider)
        : base(serviceLocator, unitSettings, applicationPreferences, userInteractionProcessor, listSelection, projectItemNamer, itemFactory, labelBuilder, snappingState, eventStreamProvider)
    {
    }

    protected override MeasurementKind ResolveTextStyle() => MeasurementKind.Distance;

    protected override bool IsTwoPointMode() => false;

    protected override InputMode ReadInputMode() => InputMode.DistanceMeasuring;
}
