/*
 * Serializable pair of a Dropbox root directory and the relative location for a new Dropbox
 * project.
 */
using System;

namespace DorveTo.Core.Common.Domain.Storage
{
	[Serializable]
	class NewDropboxProjectLocationDto
	{
		public string DropboxRootDirectoryFullName { get; set; }
		public string RelativeProjectLocationForNewDropboxProject { get; set; }
	}
}
