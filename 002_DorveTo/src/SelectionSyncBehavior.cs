/*
 * Configures a map tool in item-erase mode through the base class hooks. Each time the converter's
 * FailedStream emits, it applies the current selection group to the model. A group with no
 * children removes its selected item through the entity visitor. A group with children is treated
 * as a point symbol whose polyline segments are set to the plotted items among those children.
 */
using System.Linq;

using DorveTo.Core.Common.Domain.Input;
using DorveTo.Core.Common.Domain.Project;
using DorveTo.Core.Common.Toolkit.Observable;

internal sealed class SelectionSyncBehavior
    : SurveyMapViewModelBase
{
    #region Private fields

    private readonly IStyleWriter styleWriter;

    private readonly IEntityVisitor entityVisitor;
    #endregion Private fields

    #region Constructor

    public SelectionSyncBehavior(
        IServiceLocator serviceLocator,
        IStyleWriter styleWriter,
        IEntityVisitor entityVisitor )
        : base( serviceLocator )
    {
        this.styleWriter = styleWriter;

        this.entityVisitor = entityVisitor;

        subscriptions.Add(
            new ObservableSubscription< ObservableBoolean >(
                serviceLocator.GetConverter().FailedStream(),
                e =>
                {
                    ApplySelectionGroup();
                } ) );
    }
    #endregion Constructor

    #region Private properties

    /// <summary>
    /// These hook overrides return fixed values, so the tool's grouping, clearing, publishing and
    /// input settings stay constant at run time.
    /// </summary>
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
        return false;
    }

    protected override bool GetInitialSelection()
    {
        return false;
    }

    protected override bool CanUpdateSelectionGroup()
    {
        return true;
    }

    protected override bool IsSnappingEnabled()
    {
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

    /// <summary>
    /// The Eraser page key and the ItemErase input mode below tie this behavior to the erase tool.
    /// </summary>
    protected override ToolKind GetPageKey()
    {
        return ToolKind.Eraser;
    }

    protected override void OnExitDrawingMode()
    {
    }

    protected override InputMode ReadInputMode()
    {
        return InputMode.ItemErase;
    }

    protected override ProjectItemType? ReadProjectItemType()
    {
        return null;
    }
    #endregion Private properties

    #region Private methods

    private void ApplySelectionGroup()
    {
        var selectionGroup = GetSelectionGroup();

        if( selectionGroup is null )
            return;

        if( selectionGroup.GetItems() is null )
        {
            entityVisitor.Remove( new IPropertyProvider[] { selectionGroup.SelectedItem } );

            return;
        }

        // The cast assumes only point symbols carry child items; any other selected item type
        // throws InvalidCastException here.
        var pointSymbol = (IPointSymbol)selectionGroup.SelectedItem;

        // OfType keeps only the children that implement IPlottedItem and drops the rest from the
        // segments passed on.
        styleWriter.SetPolylineSegments( pointSymbol, selectionGroup.GetItems().OfType< IPlottedItem >() );
    }
    #endregion Private methods
}
