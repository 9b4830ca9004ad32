using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;

namespace DorveTo.Core.Common.Toolkit.Enum
{
    /// <summary>
    /// Static class for providing extension methods for enum types.
    /// </summary>
    internal static class EnumFacade
    {
        /// <summary>
        /// Parses value as TEnum.
        /// </summary>
        /// <typeparam name="TEnum">Type of enum</typeparam>
        /// <param name="value">String representation for enum value</param>
        /// <returns>Enum value corresponding to input value.</returns>
        /// <exception cref="ArgumentException">thrown</exception>
        /// <exception cref="ArgumentNullException">thrown</exception>
        /// <exception cref="OverflowException">thrown</exception>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Code complexity is improved by having explicit generic type.")]
        public static TEnum Parse<TEnum>(string value) where TEnum : System.Enum
        {
            // Throws for null, for a name or number that fits no member, and for a number outside
            // the underlying type's range. Names are matched case-sensitively.
            return (TEnum)System.Enum.Parse(typeof(TEnum), value);
        }

        /// <summary>
        /// Gets a localized version of the description of <paramref name="enumValue"/>.
        /// </summary>
        /// <param name="enumValue">The enum value.</param>
        /// <param name="appCulture">The app culture.</param>
        /// <returns>
        /// Localized description.
        /// </returns>
        [SuppressMessage("Microsoft.Naming", "CA1721:PropertyNamesShouldNotMatchGetMethods", Justification = "Extension methods are needed.")]
        public static string GetL10NDescription<TResource>(this System.Enum enumValue, CultureInfo appCulture)
        {
            // Try to get a reference to the localized string with the following key (in order):
            // <CLASS_NAME>_<VALUE_NAME>
            // <ATTRIBUTE_VALUE_FOR_TYPE_EnumDescriptionResourceNameAttribute>
            string key = enumValue.GetType().Name + "_" + enumValue;

            // A new ResourceManager is created on every call. Callers that list many values repeat
            // this work for each value.
            var rm = new ResourceManager(typeof(TResource));
            var description = rm.GetString(key, appCulture);

            // An empty resource string counts as missing, the same as an absent key.
            if (string.IsNullOrEmpty(description))
            {
                try
                {
                    key = enumValue.GetAttributeOfType<EnumDescriptionResourceNameAttribute>().Value;
                }
                catch (InvalidOperationException)
                {
                    throw new InvalidOperationException(
                        $"No entry for localized description for enum value {enumValue}. Make sure this enum value has either entry '{enumValue}' or entry specified by '{nameof(EnumDescriptionResourceNameAttribute)}'.");
                }

                // The resource named by the attribute must be non-empty too. Otherwise the lookup
                // ends in the exception below.
                description = rm.GetString(key, appCulture);

                if (string.IsNullOrEmpty(description))
                {
                    throw new InvalidOperationException(
                        $"No entry for localized description for enum value '{enumValue}'. Key '{key}' does not exist in resource manager {nameof(TResource)}.");
                }
            }

            return description;
        }

        /// <summary>
        /// Gets all the values for enum <typeparamref name="TEnum"/>.
        /// </summary>
        /// <typeparam name="TEnum">The type of enum</typeparam>
        /// <returns>enum of all values in <typeparamref name="TEnum"/></returns>
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "We need to preserve the type because we need to cast enums in some places")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "if there is no value, empty enumerable is right behavior")]
        public static IEnumerable<TEnum> GetValues<TEnum>() where TEnum : System.Enum
        {
            // Values come back sorted by their unsigned magnitude, not in declaration order.
            // Members that share a value appear once for each name.
            return System.Enum.GetValues(typeof(TEnum)).Cast<TEnum>();
        }

        /// <summary>
        /// Gets all of the values and L10N descriptions for the enum <typeparamref name="TEnum"/>
        /// </summary>
        /// <typeparam name="TEnum">The type of enum to retrieve entries for</typeparam>
        /// <typeparam name="TResource">Resource source for localization</typeparam>
        /// <param name="appCulture">Culture for the application</param>
        /// <returns>An enumerable of enum values and descriptions for the enum value</returns>
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "Type parameter is against our style and it cannot be inferred")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "The constraint is for Enum.")]
        public static IEnumerable<EnumValueDescription<TEnum>> GetAllValuesAndL10NDescriptions<TEnum, TResource>(
            CultureInfo appCulture)
            where TEnum : struct, IConvertible, IComparable, IFormattable
        {
            // The generic constraint cannot require an enum, so the check happens at run time.
            if (!typeof(TEnum).IsEnum)
            {
                throw new ArgumentException("TEnum must be an enumerated type.");
            }

            // ToList makes all the lookups run here, so a missing description throws now rather
            // than later during enumeration.
            return
                System.Enum
                    .GetValues(typeof(TEnum))
                    .Cast<System.Enum>()
                    .Select(e => new EnumValueDescription<TEnum>(
                                     (TEnum)(object)e,
                                     (e).GetL10NDescription<TResource>(appCulture))).ToList();
        }

        /// <summary>
        /// Gets all of the values and L10N descriptions for the enum <typeparamref name="TEnum"/>
        /// </summary>
        /// <typeparam name="TEnum">The type of enum to retrieve entries for</typeparam>
        /// <typeparam name="TResource">Resource source for localization</typeparam>
        /// <param name="appCulture">Culture for the application</param>
        /// <returns>An enumerable of enum values and descriptions for the enum value</returns>
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "Type parameter is against our style and it cannot be inferred")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "The constraint is for Enum.")]
        public static Dictionary<TEnum?, string> GetDictionaryOfAllValuesAndL10NDescriptions<TEnum, TResource>(
            CultureInfo appCulture)
            where TEnum : struct, IConvertible, IComparable, IFormattable
        {
            var allEnumValuesAndDescriptions = GetAllValuesAndL10NDescriptions<TEnum, TResource>(appCulture);
            // ToDictionary throws ArgumentException when two members share a value, because they
            // produce the same key. Keys are nullable, but the map never holds a null key.
            var dictionaryOfAllEnumValuesAndDescriptions = allEnumValuesAndDescriptions.ToDictionary<EnumValueDescription<TEnum>, TEnum?, string>(enumPair => enumPair.Value, enumPair => enumPair.Description);

            return dictionaryOfAllEnumValuesAndDescriptions;
        }

        /// <summary>
        /// Gets the attributes of type <typeparamref name="TAttribute"/> associated
        /// with the enum <paramref name="enumValue"/>.
        /// </summary>
        /// <typeparam name="TAttribute">The type of attribute.</typeparam>
        /// <param name="enumValue">Value of the enum.</param>
        /// <returns>Attributes associated with <paramref name="enumValue"/></returns>
        /// <exception cref="ArgumentNullException">If one of the arguments is null.</exception>
        /// <exception cref="ArgumentException">If <paramref name="enumValue"/> does not represent an enum.</exception>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Generic TAttribute type cannot be inferred in the current compiler, so there is no other option.")]
        public static IEnumerable<TAttribute> GetAttributesOfType<TAttribute>(
            this System.Enum enumValue)
            where TAttribute : Attribute
        {
            // GetField needs the name of a single defined member. A value with no name, or a
            // combined flags value such as "A, B", finds no field, and the chained call fails.
            return enumValue.GetType().GetField(enumValue.ToString()).GetCustomAttributes(typeof(TAttribute), false)
                .Cast<TAttribute>();
        }

        /// <summary>
        /// Gets a single attribute of type <typeparamref name="TAttribute"/> or throw exception.
        /// </summary>
        /// <typeparam name="TAttribute">The type of the attribute.</typeparam>
        /// <param name="enumValue">The enum value.</param>
        /// <returns>Attribute of type <typeparamref name="TAttribute"/> associated with <paramref name="enumValue"/></returns>
        /// <exception cref="ArgumentNullException">If one of the arguments is null.</exception>
        /// <exception cref="ArgumentException">If <paramref name="enumValue"/> does not represent an enum.</exception>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "The method is constrained to enum parameter, so the parameter cannot be null.")]
        public static TAttribute GetAttributeOfType<TAttribute>(
            this System.Enum enumValue)
            where TAttribute : Attribute
        {
            var singleOrDefault = enumValue.GetAttributesOfType<TAttribute>();

            TAttribute attribute;
            try
            {
                // Single throws when the attribute is missing and also when it appears more than
                // once.
                attribute = singleOrDefault.Single();
            }
            catch (InvalidOperationException e)
            {
                throw new InvalidOperationException(
                    $"Expecting to get a single occurrrence of desired attribute ({typeof(TAttribute)}) for enum value {enumValue} for enum type {enumValue.GetType()}", e);
            }

            return attribute;
        }

        /// <summary>
        /// Gets the attribute of type <typeparamref name="TAttribute"/> associated with the enum <paramref name="enumValue"/>
        /// or default(<typeparamref name="TAttribute"/>) if absent.
        /// </summary>
        /// <typeparam name="TAttribute">The type of attribute.</typeparam>
        /// <param name="enumValue">Value of the enum.</param>
        /// <returns>Attributes associated with <paramref name="enumValue"/></returns>
        /// <exception cref="ArgumentNullException">If one of the arguments is null.</exception>
        /// <exception cref="ArgumentException">If <paramref name="enumValue"/> does not represent an enum.</exception>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "The method is constrained to enum parameter, so the parameter cannot be null.")]
        public static TAttribute GetAttributeOfTypeOrDefault<TAttribute>(
            this System.Enum enumValue)
            where TAttribute : Attribute
        {
            // Returns null when the attribute is absent. It still throws when the attribute
            // appears more than once.
            return enumValue.GetAttributesOfType<TAttribute>().SingleOrDefault();
        }

        /// <summary>
        /// Gets the value associated with an enum value, from an attribute <typeparamref name="TAttr"/> which has
        /// property <see cref="AttributeValueGetterFunctions.AttributeValuePropertyFullName"/>
        /// </summary>
        /// <typeparam name="TEnum">The type of the enum.</typeparam>
        /// <typeparam name="TAttr">The type of the attribute.</typeparam>
        /// <typeparam name="TAttrValue">The type of the attribute value.</typeparam>
        /// <param name="enumValue">The enum value.</param>
        /// <returns>Value stored in attribute type <typeparamref name="TAttr"/> assigned to enum value <paramref name="enumValue"/></returns>
        /// <exception cref="ArgumentNullException">If one of the arguments is null.</exception>
        /// <exception cref="ArgumentException">If <paramref name="enumValue"/> does not represent an enum.</exception>
        public static TAttrValue GetValueFromAttribute<TEnum, TAttr, TAttrValue>(
            this TEnum enumValue)
            where TAttr : Attribute
        {
            return EnumAttributeValueRetrieverT<TEnum, TAttr, TAttrValue>.GetValueFromAttribute(enumValue);
        }

        /// <summary>
        /// Gets a default <see cref="System.Enum"/> value for an enum type.
        /// </summary>
        /// <param name="enumType">The enum type.</param>
        /// <returns>first instance of enum with the <see cref="DefaultAttribute"/>, else the only value equal to zero, or the first value otherwise</returns>
        /// <exception cref="ArgumentNullException">If one of the arguments is null.</exception>
        /// <exception cref="ArgumentException">If <paramref name="enumType"/> does not represent an enum type.</exception>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "The method throws if enum value is null.")]
        public static System.Enum GetDefaultEnumValueFrom(Type enumType)
        {
            // Get an array of the values of the enum.
            System.Enum defaultEnum = null;

            // The order of preference is: the first member carrying DefaultAttribute, then the
            // only member equal to zero, then the smallest-magnitude value. An empty enum makes
            // GetValue(0) throw.
            var values = System.Enum.GetValues(enumType);

            foreach (var enumValue in values)
            {
                defaultEnum = (System.Enum)enumValue;

                if (defaultEnum.GetAttributeOfTypeOrDefault<DefaultAttribute>() != null)
                {
                    return defaultEnum;
                }
            }

            // try to see if we can find an entry labeled zero
            var trueZerosCollection = new Collection<System.Enum>();

            foreach (var enumValue in values)
            {
                try
                {
                    // Convert.ToInt32 throws OverflowException for uint, long or ulong values
                    // above int.MaxValue. Those members are skipped, and they can never be zero
                    // anyway.
                    var intValue = Convert.ToInt32(enumValue);
                    if (intValue == 0)
                    {
                        trueZerosCollection.Add((System.Enum)enumValue);
                    }
                }
                catch
                {
                    // not an error, just a sign that given values may not be integer
                }
            }

            // When two names both equal zero, neither is chosen and the method falls through to
            // the first value.
            if (trueZerosCollection.Count == 1)
            {
                return trueZerosCollection[0];
            }

            // GetValues is sorted, so this is the value with the smallest unsigned magnitude.
            return (System.Enum)values.GetValue(0);
        }

        /// <summary>
        /// Uses runtime reflection to invoke a method named Visit{enumValue.ToString()}() on
        /// <paramref name="visitor"/>
        /// </summary>
        /// <param name="enumValue">The enum value which name is the basis for the method to call.</param>
        /// <param name="visitor">The visitor on which the method will be called.</param>
        /// <exception cref="ArgumentNullException">If one of the arguments is null.</exception>
        /// <exception cref="InvalidOperationException">If no method "Visit{enumValue.ToString()}() exists in visitor."</exception>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "The method throws if enum value is null.")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Exception specification is unnecessarily complex for this case.")]
        public static void InvokeEnumMethodOnVisitor(this System.Enum enumValue, object visitor)
        {
            // The method name comes from enumValue's ToString, so a renamed enum member also
            // requires renaming its visitor method.
            string methodName = string.Format(EnumVisitorMethodNaming.VisitMethodNameFormat, enumValue);

            InvokeMethodOnVisitor(visitor, methodName);
        }

        /// <summary>
        /// Gets the Enum values and descriptions of enum type <typeparamref name="TEnum"/> that are associated
        /// with <see cref="DescriptionAttribute"/>. The result is generated eagerly and returned ToList()-ed. Please
        /// cache this value. See performance considerations on Internet for why we chose to implement in this way.
        /// </summary>
        /// <typeparam name="TEnum">The type of the enum.</typeparam>
        /// <returns>The Enum values and descriptions of enum type <typeparamref name="TEnum"/></returns>
        public static IEnumerable<EnumValueDescription<TEnum>> GetAllValuesAndDescriptions<TEnum>()
            where TEnum : struct, IConvertible, IComparable, IFormattable
        {
            if (!typeof(TEnum).IsEnum)
            {
                throw new ArgumentException("TEnum must be an enumerated type.");
            }

            // everything is evaluated eagerly due to performance considerations for evaluating attributes
            var typedEnums = System.Enum.GetValues(typeof(TEnum)).Cast<System.Enum>();
            // Every member must carry exactly one DescriptionAttribute. Otherwise
            // GetAttributeOfType throws while the list is being built.
            return typedEnums.Select(e => new EnumValueDescription<TEnum>((TEnum)(object)e, e.GetAttributeDescription())).ToList();
        }

        /// <summary>
        /// Converts an integer value that corresponds to some member of the enum to an enum value
        /// </summary>
        /// <typeparam name="TEnum">The type of the enum</typeparam>
        /// <param name="integerValue">Integer value for member of <typeparamref name="TEnum"/></param>
        /// <returns>Value of type <typeparamref name="TEnum"/> that has the specified integer value</returns>
        public static TEnum? GetEnumForIntValue<TEnum>(int integerValue) where TEnum : struct, IConvertible
        {
            TEnum? enumValue = null;
            if (!typeof(TEnum).IsEnum)
            {
                throw new ArgumentException("TEnum must be an enumerated type.");
            }

            try
            {
                // ToObject does not check that integerValue names a member, so an undefined number
                // still comes back as a non-null value.
                enumValue = (TEnum)(System.Enum.ToObject(typeof(TEnum), integerValue));
            }
            catch (Exception)
            {
                enumValue = null;
            }

            return enumValue;
        }

        private static void InvokeMethodOnVisitor(
                    [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "The method throws when the visitor is null.")]
                    object visitor,
                    string methodName)
        {
            // Private visit methods are found as well. The lookup fails with
            // AmbiguousMatchException when the name is overloaded.
            var mi = visitor.GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (mi == null)
            {
                throw new InvalidOperationException("No Visit" + methodName + "() method in visitor " + visitor.GetType().Name);
            }

            try
            {
                // The visit method is called with no arguments, so it must take no parameters.
                mi.Invoke(visitor, null);
            }
            catch (TargetInvocationException e)
            {
                // Exceptions thrown inside the visit method arrive wrapped in
                // TargetInvocationException. The inner exception is rethrown so callers see the
                // original type.
                if (e.InnerException != null)
                {
                    // rethrow inner exception to allow client easier control over the exception information
                    throw e.InnerException;
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Gets the description of the enum from the <see cref="DescriptionAttribute"/> associated with
        /// it.
        /// </summary>
        /// <param name="enumValue">value of enum</param>
        /// <returns>value of <see cref="DescriptionAttribute"/> associated with <paramref name="enumValue"/></returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "The method throws when the enumValue is null.")]
        private static string GetAttributeDescription(this System.Enum enumValue)
        {
            return enumValue.GetAttributeOfType<DescriptionAttribute>().Description;
        }
    }
}
