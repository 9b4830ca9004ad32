using System;

/// <summary>
/// Argument checks that throw at the start of a method.
/// </summary>
internal static class ArgumentGuard
{
    public static void NotNull(object value, string parameterName)
    {
        if (value == null)
        {
            throw new ArgumentNullException(parameterName);
        }
    }
}
