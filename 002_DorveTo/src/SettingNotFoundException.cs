using System;

/// <summary>
/// Thrown when a setting is read under a key that the settings file does not hold; its message names
/// the key and the file.
/// </summary>
internal sealed class SettingNotFoundException : Exception
{
    public SettingNotFoundException(string key, string filePath) : base(key + " (" + filePath + ")")
    {
    }
}
