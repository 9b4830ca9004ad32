using System;
using System.Collections.Generic;

/// <summary>
/// The stored settings: each key with its value as JSON text, kept in one file.
/// </summary>
[Serializable]
internal sealed class SettingStorage : Dictionary<string, string>
{
    /// <summary>
    /// The storage of a first start: no settings yet.
    /// </summary>
    public static SettingStorage CreateDefault()
    {
        return new SettingStorage();
    }
}
