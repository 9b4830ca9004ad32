/// <summary>
/// Load and Save persist the identities that GetIdentity looks up by Guid.
/// </summary>
internal interface IIdentityProvider {
    DorveTo.Core.Dto.IdentitySetting.IIdentitySettingRoot GetIdentity(System.Guid id);
    void Load();
    void Save();
}
