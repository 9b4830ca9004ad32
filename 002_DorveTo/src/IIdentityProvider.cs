/// <summary>
/// Looks up the settings of an identity by Guid and saves the current identity's settings.
/// </summary>
internal interface IIdentityProvider {
    DorveTo.Core.Dto.IdentitySetting.IIdentitySettingRoot GetIdentitySetting(System.Guid id);
    void SaveCurrent();
}
