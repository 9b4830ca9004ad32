/*
 * Supplies names derived from the source object's name: the label is the plain name, three other
 * forms insert it into resolved format strings under the invariant culture, and there is no
 * default value.
 */
using System.Globalization;

internal sealed class FormattedNameProvider : NameProviderBase
{
    /// <summary>
    /// Ignores both arguments and returns the source's name unchanged.
    /// </summary>
    internal override string GetLabel(string name, bool flag = false)
    {
        return GetSource().GetName();
    }

    internal override string GetFormattedName()
    {
        return string.Format(CultureInfo.InvariantCulture, StringResolver.ResolveString(-1973313886), GetSource().GetName());
    }

    internal override string GetAlternateName()
    {
        return string.Format(CultureInfo.InvariantCulture, StringResolver.ResolveString(-1973313860), GetSource().GetName());
    }

    internal override string GetWrappedName()
    {
        return string.Format(CultureInfo.InvariantCulture, StringResolver.ResolveString(-1973313966), GetSource().GetName());
    }

    internal override string GetDefaultValue()
    {
        return null;
    }
}
