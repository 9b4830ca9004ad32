/*
 * Operation that removes the item at an index of a property provider; it reports the Remove type
 * and passes itself to the handler's Handle overload chosen for this class.
 */
using DorveTo.Core.Common.Domain.ProjectContent;

internal sealed class RemoveItemOperation : OperationHandler, ActiveItem, IProjectItemOperation, IPayloadReceiver
{
    public RemoveItemOperation(IPropertyProvider itemContext, int index) : base(itemContext, index)
    {
    }

    public override ProjectItemOperationType GetOperationType() => ProjectItemOperationType.Remove;

    protected override void Accept(MessageHandlerBase2 accessor)
    {
        accessor.Handle(this);
    }
}
