using System;
using System.Collections.Generic;

namespace DorveTo.Core.Dto.IdentitySetting
{
	/// <summary>
	///   Root DTO of IIdentitySetting.
	/// </summary>
	[Serializable]
	internal class IdentitySettingRootDto
	{
		public Guid IdentityId { get; set; }

		/// <summary>
		/// Must not be null: the root builds its lookup from this list and appends to it.
		/// </summary>
		public List<IdentitySettingDto> Settings { get; set; }
	}
}
