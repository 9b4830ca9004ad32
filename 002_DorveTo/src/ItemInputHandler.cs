using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Input;
using DorveTo.Core.Common.Domain.Project;

/// <summary>
/// A passive map mode that does no drawing: snapping is off, there is no tool page, and no project
/// item type is set.
/// </summary>
internal sealed class ItemInputHandler : SurveyMapViewModelBase
{
    #region Private Fields

    private readonly IItemCollection3 items;

    #endregion Private Fields

    #region Public Constructors

    public ItemInputHandler( IServiceLocator serviceLocator )
	: base( serviceLocator )
    {
	this.items = serviceLocator.GetMapper();
    }

    #endregion Public Constructors

    #region Protected Methods

    protected override bool IsGroupingEnabled()
    {
	return true;
    }

    protected override bool ShouldClearSelection()
    {
	return true;
    }

    protected override bool CanPublishSelection()
    {
	return true;
    }

    protected override bool GetInitialSelection()
    {
	return true;
    }

    protected override bool CanUpdateSelectionGroup()
    {
	return true;
    }

    protected override bool IsSnappingEnabled()
    {
	// This mode never snaps to items even though grouping and selection groups are allowed.
	return false;
    }

    protected override bool GetDefaultInputState()
    {
	return true;
    }

    protected override bool GetCurrentInputState()
    {
	return true;
    }

    protected override bool CanCopyLabels()
    {
	return true;
    }

    protected override void OnListeningStarted()
    {
    }

    protected override void ResetDrawingState()
    {
    }

    protected override ToolKind GetPageKey()
    {
	return ToolKind.None;
    }

    protected override void OnExitDrawingMode()
    {
    }

    protected override InputMode ReadInputMode()
    {
	return InputMode.Default;
    }

    /// <summary>
    /// Null tells the base class this mode creates no project item.
    /// </summary>
    protected override ProjectItemType? ReadProjectItemType()
    {
	return null;
    }

    /// <summary>
    /// Entering this mode always empties the shared mapper collection from the service locator,
    /// dropping whatever it held before.
    /// </summary>
    protected override Task ActivateCoreAsync()
    {
	this.items.Clear();
	return Task.CompletedTask;
    }

    #endregion Protected Methods
}
