using DorveTo.Core.Common.Domain.ProjectContent;

/// <summary>
/// Marks a project item operation as Unload and dispatches itself to the handler's matching
/// overload.
/// </summary>
sealed class UnloadProjectItem : OperationHandler, IItemHandle, IProjectItemOperation, IPayloadReceiver
{
    public override ProjectItemOperationType GetOperationType() => 
        ProjectItemOperationType.Unload;

    protected override void Accept( MessageHandlerBase2 handler ) => 
        handler.Handle( this );
}
