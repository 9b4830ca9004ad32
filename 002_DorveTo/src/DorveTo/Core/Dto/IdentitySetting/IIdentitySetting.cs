using System;

namespace DorveTo.Core.Dto.IdentitySetting
{
	/// <summary>
	/// One named setting of an identity, with its value and the UTC time it last changed.
	/// </summary>
	internal interface IIdentitySetting
	{
		string Name { get; }

		string Value { get; set; }

		DateTime LastUpdatedUtc { get; set; }
	}
}
