/*
 * Represents the unload operation on a project item: it reports Unload as its type and dispatches
 * itself to a handler.
 */
using DorveTo.Core.Common.Domain.ProjectContent;

sealed class UnloadProjectItem : OperationHandler, IItemHandle, IProjectItemOperation, IPayloadReceiver
{
    public UnloadProjectItem( IPropertyProvider itemContext, int index ) : base( itemContext, index )
    {
    }

    public override ProjectItemOperationType GetOperationType() => 
        ProjectItemOperationType.Unload;

    /// <summary>
    /// Passing this as the concrete type selects the handler's UnloadProjectItem overload.
    /// </summary>
    protected override void Accept( MessageHandlerBase2 handler ) => 
        handler.Handle( this );
}
