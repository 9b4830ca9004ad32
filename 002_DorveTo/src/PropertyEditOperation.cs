/*
 * Represents an edit operation on a project item's property, carrying the property type alongside
 * the provider and id passed to OperationHandler. Accept double-dispatches to the handler's Handle
 * overload for this type.
 */
using DorveTo.Core.Common.Domain.ProjectContent;
using DorveTo.Core.Common.Domain.Property;

internal sealed class PropertyEditOperation : OperationHandler, IPropertyDescriptor, IProjectItemOperation, IPayloadReceiver
{
    private readonly PropertyType _propertyType;

    public PropertyEditOperation(IPropertyProvider provider, int id, PropertyType propertyType) : base(provider, id)
    {
        _propertyType = propertyType;
    }

    public PropertyType GetPropertyType()
    {
        return _propertyType;
    }

    public override ProjectItemOperationType GetOperationType()
    {
        return ProjectItemOperationType.Edit;
    }

    protected override void Accept(MessageHandlerBase2 handler)
    {
        handler.Handle(this);
    }
}
