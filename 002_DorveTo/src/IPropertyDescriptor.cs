/*
 * A project item operation and payload receiver that also reports its PropertyType.
 */
using DorveTo.Core.Common.Domain.Property;

internal interface IPropertyDescriptor : IProjectItemOperation, IPayloadReceiver
{
    PropertyType GetPropertyType();
}
