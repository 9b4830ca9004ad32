/*
 * Gives localized descriptions of enum values by passing the enum description resource type to the
 * general enum description helpers, so callers need not name that type. A null culture is passed
 * through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DorveTo.Core.Common.Toolkit.Enum;
using DorveTo.Core.Resources.L10N.Enum;

namespace DorveTo.Core.Common.Facade
{
    internal static class EnumL10NDescriptionFacade
    {
        public static string GetL10NDescription(this Enum enumValue, CultureInfo appUiCulture = null)
        {
            // A null enum value, or a null description from the lookup, becomes an empty string,
            // so callers never receive null.
            var l10nDescription = enumValue?.GetL10NDescription<EnumDescriptionResources>(appUiCulture);
            return l10nDescription ?? string.Empty;
        }

        public static IEnumerable<EnumValueDescription<TEnum>> GetAllValuesAndL10NDescriptions<TEnum>(
            CultureInfo appCulture = null)
            where TEnum : struct, IConvertible, IComparable, IFormattable
        {
            var enumValuedDescriptions = EnumFacade
                .GetAllValuesAndL10NDescriptions<TEnum, EnumDescriptionResources>(appCulture);
            return enumValuedDescriptions;
        }

        public static Dictionary<TEnum?, string> GetDictionaryOfAllValuesAndL10NDescriptions<TEnum>(
            CultureInfo appCulture = null)
            where TEnum : struct, IConvertible, IComparable, IFormattable
        {
            var enumValuedDescriptions = EnumFacade
                .GetDictionaryOfAllValuesAndL10NDescriptions<TEnum, EnumDescriptionResources>(appCulture);
            return enumValuedDescriptions;
        }
    }
}
