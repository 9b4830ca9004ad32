/*
 * Lets converters derived from this base accept DateTime and DateTimeOffset values, nullable or
 * not, and leaves the conversion itself to them.
 */
using System;

internal abstract class DateAwareConverter : ValueSerializer
{
    public override bool CanConvert(Type type)
    {
        if (type == typeof(DateTime) || type == typeof(DateTime?))
        {
            return true;
        }

        return type == typeof(DateTimeOffset) || type == typeof(DateTimeOffset?);
    }
}
