using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DorveTo.Core.Dto.IdentitySetting;

/// <summary>
/// The rest of the identity settings store: its key comes from LoadSecureString, which the base
/// class calls while it is built. It is also the IIdentitySettingsStore: the asynchronous save and
/// load of one identity's settings go through the same file as IIdentityProvider's.
/// </summary>
internal sealed partial class IdentitySettingsStore : IIdentitySettingsStore
{
    public IdentitySettingsStore()
        : base(LoadSecureString)
    {
    }

    Task<bool> IIdentitySettingsStore.SaveIdentitySettingsAsync(Guid identityId, IReadOnlyCollection<IIdentitySetting> settings)
    {
        SaveIdentitySetting(new IdentitySettingRootDto
        {
            IdentityId = identityId,
            Settings = settings.Select(setting => new IdentitySettingDto
            {
                LastUpdatedUtc = setting.LastUpdatedUtc,
                Name = setting.Name,
                Value = setting.Value
            }).ToList()
        });
        return Task.FromResult(true);
    }

    Task<IIdentitySettingRoot> IIdentitySettingsStore.LoadIdentitySettingsAsync(Guid identityId, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        return Task.FromResult(LoadIdentitySetting(identityId));
    }
}
