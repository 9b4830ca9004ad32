/// <summary>
/// Key-based settings store with typed and string get and set, key presence checks and removal.
/// </summary>
internal interface ISettingsStore2
{
    TSettingValue GetValue<TSettingValue>(string key);
    void SetValue<TSettingValue>(string key, TSettingValue value);
    string GetValue(string key);
    void SetValue(string key, string value);
    bool Contains(string key);
    void Remove(string key);
}
