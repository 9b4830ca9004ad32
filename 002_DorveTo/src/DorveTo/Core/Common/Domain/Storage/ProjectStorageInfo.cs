/*
 * Locates a project file both by its local path and by its name relative to the storage root,
 * tagged with the storage type.
 */
using System;

namespace DorveTo.Core.Common.Domain.Storage
{
	[Serializable]
	class ProjectStorageInfo
	{
		public ProjectStorageInfo(string localFileFullName, string storageFileRelativeToRootName, ProjectStorageType projectStorageType)
		{
			LocalFileFullName = localFileFullName;
			StorageFileRelativeToRootName = storageFileRelativeToRootName;
			ProjectStorageType = projectStorageType;
		}

		public string LocalFileFullName { get; set; }

		public string StorageFileRelativeToRootName { get; set; }

		public ProjectStorageType ProjectStorageType { get; set; }

		/// <summary>
		/// Not set by the constructor, so it stays null until assigned.
		/// </summary>
		public string RecoveryFileFullName { get; set; }
	}
}
