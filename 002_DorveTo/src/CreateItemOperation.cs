/*
 * Project item operation that reports the Create type and passes itself to the handler's Handle
 * overload; the context and index go to the base.
 */
using DorveTo.Core.Common.Domain.ProjectContent;

/// <summary>创建项目条目的操作</summary>
internal sealed class CreateItemOperation : OperationHandler, IProjectItemHandler, IProjectItemOperation, IPayloadReceiver {
    public CreateItemOperation(IPropertyProvider itemContext, int index) : base(itemContext, index) {
    }

    public override ProjectItemOperationType GetOperationType() {
        return ProjectItemOperationType.Create;
    }

    protected override void Accept(MessageHandlerBase2 handler) {
        handler.Handle(this);
    }
}
