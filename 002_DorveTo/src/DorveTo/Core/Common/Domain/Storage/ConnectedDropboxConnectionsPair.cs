/*
 * Holds up to one team and one personal Dropbox connection, each with a flag recording whether it
 * was updated.
 */
using System;

namespace DorveTo.Core.Common.Domain.Storage
{
	[Serializable]
	class ConnectedDropboxConnectionsPair
	{
		public DropboxConnection TeamAccount { get; set; }

		public bool IsTeamAccountUpdated { get; set; }

		public DropboxConnection PersonalAccount { get; set; }

		public bool IsPersonalAccountUpdated { get; set; }

		/// <summary>
		/// True when at least one slot is set; if both are null it is false.
		/// </summary>
		public bool HasConnectedDropboxConnection => TeamAccount != null || PersonalAccount != null;
	}
}
