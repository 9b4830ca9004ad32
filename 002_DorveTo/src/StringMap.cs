/*
 * String-to-string dictionary whose static Create returns a new empty instance.
 */
using System.Collections.Generic;

internal sealed class StringMap : Dictionary<string, string>
{
    public static StringMap Create()
    {
        return new StringMap();
    }
}
