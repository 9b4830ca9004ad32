/*
 * Contract to save settings for an identity Guid, with success reported as a bool, and to load
 * them with cancellation.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DorveTo.Core.Dto.IdentitySetting;

internal interface IIdentitySettingsStore
{
    Task<bool> SaveIdentitySettingsAsync(Guid identityId, IReadOnlyCollection<IIdentitySetting> settings);
    Task<IIdentitySettingRoot> LoadIdentitySettingsAsync(Guid identityId, CancellationToken cancellationToken);
}
