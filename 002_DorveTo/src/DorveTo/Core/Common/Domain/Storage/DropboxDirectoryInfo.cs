/*
 * Describes a Dropbox directory as a local root path plus names relative to that root, and derives
 * full local paths from them when read.
 */
using System;

namespace DorveTo.Core.Common.Domain.Storage
{
	[Serializable]
	class DropboxDirectoryInfo
	{
		public string DropboxRootDirectoryFullName { get; set; }

		public string DropboxHomeDirectoryRelativeToRootName { get; set; }

		public string DropboxDirectoryRelativeToRootName { get; set; }

		/// <summary>
		/// Computed on every read by combining the root with the relative name, so it reflects
		/// later changes to either property.
		/// </summary>
		public string DropboxDirectoryFullName => Common.Facade.LocalDropboxPathHelper.GetLocalPathForRelativeToRootPath_RAW(
			DropboxRootDirectoryFullName, DropboxDirectoryRelativeToRootName);

		/// <summary>
		/// Same combination as above, applied to the home directory's relative name.
		/// </summary>
		public string DropboxHomeDirectoryFullName => Common.Facade.LocalDropboxPathHelper
			.GetLocalPathForRelativeToRootPath_RAW(DropboxRootDirectoryFullName, DropboxHomeDirectoryRelativeToRootName);

		public DropboxAccountType DropboxAccountType { get; set; }
	}
}
