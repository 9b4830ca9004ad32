/*
 * A measurement tool that fixes the base class's choices to slope: it reports
 * MeasurementKind.Slope, works in two-point mode and uses the SlopeMeasuring input mode.
 */
using DorveTo.Core.Common.Domain.Input;

internal sealed class SlopeInputHandler : MeasurementToolBase
{
    /// <summary>
    /// Every dependency goes to MeasurementToolBase unchanged; this class adds no state of its own.
    /// </summary>
    public SlopeInputHandler(IServiceLocator serviceLocator, IUnitSettings2 unitSettings, DrawingStyle applicationPreferences, IObjectSource userInteractionProcessor, IListSelection listSelection, IProjectItemNamer projectItemNamer, IItemFactory itemFactory, ILabelBuilder labelBuilder, IDirtyState snappingState, IEventStreamProvider eventStreamProvider)
        : base(serviceLocator, unitSettings, applicationPreferences, userInteractionProcessor, listSelection, projectItemNamer, itemFactory, labelBuilder, snappingState, eventStreamProvider)
    {
    }

    protected override MeasurementKind ResolveTextStyle()
    {
        return MeasurementKind.Slope;
    }

    /// <summary>
    /// Always true, so this tool never takes the base class's other mode.
    /// </summary>
    protected override bool IsTwoPointMode()
    {
        return true;
    }

    protected override InputMode ReadInputMode()
    {
        return InputMode.SlopeMeasuring;
    }
}
