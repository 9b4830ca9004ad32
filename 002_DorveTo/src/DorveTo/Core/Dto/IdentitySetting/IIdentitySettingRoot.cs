using System;
using System.Collections.Generic;

namespace DorveTo.Core.Dto.IdentitySetting
{
	/// <summary>
	/// The settings of one identity, looked up by name without regard to case.
	/// </summary>
	internal interface IIdentitySettingRoot
	{
		Guid IdentityId { get; }

		IReadOnlyCollection<IIdentitySetting> IdentitySettings { get; }

		/// <summary>
		/// Null when the identity has no setting of that name.
		/// </summary>
		IIdentitySetting GetSetting(string settingName);

		void SetSetting(string settingName, string settingValue, DateTime lastUpdatedUtc);

		void SetSettingFrom(IIdentitySetting identitySetting);

		IIdentitySetting GetClone(IIdentitySetting identitySetting);

		IdentitySettingRootDto ToIdentitySettingRootDto();
	}
}
