/*
 * Serializable snapshot of a project file: local path, short and display names, name relative to
 * the storage root, last-opened time, storage type, sync status and access permission. The
 * constructor fills every property, but all have public setters, so any value can be replaced
 * later.
 */
using System;

namespace DorveTo.Core.Common.Domain.Storage
{
	[Serializable]
	public class ProjectInfo
	{
		public ProjectInfo(string localFileFullName, string fileShortName, string displayName, string storageFileRelativeToRootName, DateTime? lastOpened, ProjectStorageType projectStorageType, SyncStatus syncStatus, AccessPermission permission)
		{
			LocalFileFullName = localFileFullName;
			FileShortName = fileShortName;
			DisplayName = displayName;
			StorageFileRelativeToRootName = storageFileRelativeToRootName;
			LastOpened = lastOpened;
			ProjectStorageType = projectStorageType;
			SyncStatus = syncStatus;
			Permission = permission;
		}

		public string LocalFileFullName { get; set; }

		public string FileShortName { get; set; }

		public string DisplayName { get; set; }

		public string StorageFileRelativeToRootName { get; set; }

		/// <summary>
		/// Nullable, so a project can carry no last-opened time at all.
		/// </summary>
		public DateTime? LastOpened { get; set; }

		/// <summary>
		/// SyncStatus is a struct, so assigning it copies the value.
		/// </summary>
		public SyncStatus SyncStatus { get; set; }

		public ProjectStorageType ProjectStorageType { get; set; }

		public AccessPermission Permission { get; set; }
	}
}
