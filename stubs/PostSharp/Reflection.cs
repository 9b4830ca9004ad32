// Stand-in for PostSharp (PostSharp.Reflection), which no registry serves: the identifier that the
// woven code gives each intercepted declaration, and the description of an intercepted property.
using System;
using System.Reflection;

namespace PostSharp.Reflection
{
    /// <summary>Identifies one declaration by the number the weaver gave it.</summary>
    public struct DeclarationIdentifier
    {
        private readonly long value;

        public DeclarationIdentifier(long value)
        {
            this.value = value;
        }
    }

    /// <summary>A property or field on which a location aspect stands.</summary>
    public sealed class LocationInfo
    {
        private readonly PropertyInfo property;

        public LocationInfo(PropertyInfo property)
        {
            this.property = property;
        }

        public string Name => property.Name;

        public Type LocationType => property.PropertyType;
    }
}
