/// <summary>
/// A setting that can be switched on and off and holds a rectangle value while on.
/// </summary>
internal interface IToggleSetting
{
    Rectangle2 GetSettingValue();
    bool IsSettingEnabled();
    void ResetSetting();
    void SetSettingEnabled(bool enabled);
}
