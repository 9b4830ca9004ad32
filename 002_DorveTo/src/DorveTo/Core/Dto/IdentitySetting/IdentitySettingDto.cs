/*
 * Serializable IIdentitySetting record holding a setting's name, its string value and the UTC time
 * it was last updated.
 */
using System;

namespace DorveTo.Core.Dto.IdentitySetting
{
	[Serializable]
	internal class IdentitySettingDto : IIdentitySetting
	{
		public string Name { get; set; }

		public string Value { get; set; }

		public DateTime LastUpdatedUtc { get; set; }
	}
}
