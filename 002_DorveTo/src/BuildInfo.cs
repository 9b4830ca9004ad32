/*
 * Exposes a fixed build timestamp as a static read-only field.
 */
using System;

internal static class BuildInfo
{
    public static readonly DateTime BuildDate = new DateTime(2023, 5, 30);
}
