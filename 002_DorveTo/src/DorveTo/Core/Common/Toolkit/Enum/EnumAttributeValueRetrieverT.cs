/*
 * Builds a cache, for each enum, attribute and value type combination, that maps every enum member
 * to its attribute's Value property. The cache is filled once, in the static constructor.
 */
namespace DorveTo.Core.Common.Toolkit.Enum
{
    using System;
    using System.Collections.Generic;

    internal static class EnumAttributeValueRetrieverT<TEnum, TAttr, TAttrValue> where TAttr : Attribute
    {
        private static readonly Dictionary<TEnum, TAttrValue> Lookup;

        /// <summary>
        /// Runs once for each closed generic type; if it throws, every later use of that type fails
        /// with TypeInitializationException.
        /// </summary>
        static EnumAttributeValueRetrieverT()
        {
            Lookup = new Dictionary<TEnum, TAttrValue>();
            BuildupLookup();
        }

        public static TAttrValue GetValueFromAttribute(TEnum enumValue)
        {
            // Throws KeyNotFoundException for a value that is not a declared member, such as a
            // combination of flags.
            return Lookup[enumValue];
        }

        private static void BuildupLookup()
        {
            foreach (TEnum value in System.Enum.GetValues(typeof(TEnum)))
            {
                // Value is read by reflection, so the cast succeeds only when TAttrValue matches
                // the attribute's Value type.
                Lookup.Add(value, (TAttrValue)typeof(TAttr).GetProperty(@"Value").GetValue(EnumFacade.GetAttributeOfType<TAttr>((System.Enum)(object)value)));
            }
        }
    }
}
