// Stand-in for PostSharp (PostSharp.Serialization), which no registry serves: the marker that an
// aspect's fields are kept from build time to run time. Nothing is serialized here.
using System;

namespace PostSharp.Serialization
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false)]
    public sealed class PSerializableAttribute : Attribute
    {
    }
}
