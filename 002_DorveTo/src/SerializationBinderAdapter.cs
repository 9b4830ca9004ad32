using System;
using System.Runtime.Serialization;

/// <summary>
/// Exposes a SerializationBinder through ITypeNameBinder by passing both directions straight
/// through to it.
/// </summary>
internal sealed class SerializationBinderAdapter : ITypeNameBinder
{
    public readonly SerializationBinder Binder;

    public SerializationBinderAdapter(SerializationBinder binder)
    {
        Binder = binder;
    }

    public Type BindToType(string assemblyName, string typeName) =>
        Binder.BindToType(assemblyName, typeName);

    public void BindToName(Type serializedType, out string assemblyName, out string typeName) =>
        Binder.BindToName(serializedType, out assemblyName, out typeName);
}
