/*
 * Sets up the shared measurement tool base for measuring height. Every dependency goes straight to
 * the base constructor. The class only overrides three hooks with fixed answers: the height
 * measurement kind, two-point mode turned on, and the height-measuring input mode.
 */
using DorveTo.Core.Common.Domain.Input;

internal sealed class HeightMeasuringMode : MeasurementToolBase
{
    public HeightMeasuringMode(IServiceLocator serviceLocator, IUnitSettings2 unitSettings, DrawingStyle applicationPreferences, IObjectSource userInteractionProcessor, IListSelection listSelection, IProjectItemNamer projectItemNamer, IItemFactory itemFactory, ILabelBuilder labelBuilder, IDirtyState snappingState, IEventStreamProvider eventStreamProvider)
        : base(serviceLocator, unitSettings, applicationPreferences, userInteractionProcessor, listSelection, projectItemNamer, itemFactory, labelBuilder, snappingState, eventStreamProvider)
    {
    }

    protected override MeasurementKind ResolveTextStyle() => MeasurementKind.Height;

    /// <summary>
    /// Fixed to true, so this tool always runs in two-point mode.
    /// </summary>
    protected override bool IsTwoPointMode() => true;

    protected override InputMode ReadInputMode() => InputMode.HeightMeasuring;
}
