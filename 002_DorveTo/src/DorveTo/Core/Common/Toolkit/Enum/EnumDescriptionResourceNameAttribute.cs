/*
 * Attribute for enum members that stores one string in a property named Value, the name
 * EnumAttributeValueRetrieverT reads by reflection.
 */
namespace DorveTo.Core.Common.Toolkit.Enum
{
    using System;

    /// <summary>
    /// Restricted to fields because enum members are fields.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    internal class EnumDescriptionResourceNameAttribute : Attribute
    {
        private string _enumDescriptionResourceName;

        public EnumDescriptionResourceNameAttribute(string enumDescriptionResourceName)
        {
            Value = enumDescriptionResourceName;
        }

        public string Value
        {
            get { return _enumDescriptionResourceName; }
            private set { _enumDescriptionResourceName = value; }
        }
    }
}
