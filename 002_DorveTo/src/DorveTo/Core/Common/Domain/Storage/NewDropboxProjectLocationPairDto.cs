/*
 * Carries the new-project location for the team account and for the personal account side by side.
 */
using System;

namespace DorveTo.Core.Common.Domain.Storage
{
	[Serializable]
	class NewDropboxProjectLocationPairDto
	{
		public NewDropboxProjectLocationDto TeamNewDropboxProjectLocation { get; set; }

		public NewDropboxProjectLocationDto PersonalNewDropboxProjectLocation { get; set; }
	}
}
