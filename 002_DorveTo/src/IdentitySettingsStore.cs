/// <summary>
/// The rest of the identity settings store: its key comes from LoadSecureString, which the base
/// class calls while it is built.
/// </summary>
internal sealed partial class IdentitySettingsStore
{
    public IdentitySettingsStore()
        : base(LoadSecureString)
    {
    }
}
