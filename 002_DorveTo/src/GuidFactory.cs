using System;

/// <summary>
/// Text identifiers made from GUIDs: the telemetry sink's title and the expiry policy's session ids.
/// </summary>
internal static class GuidFactory
{
    public static string Format(Guid guid) => guid.ToString("D");

    /// <summary>
    /// A fresh identifier each call.
    /// </summary>
    public static string awor() => Format(Guid.NewGuid());
}
