/*
 * Serializable description of one path: its full local name, its name relative to the storage
 * root, that root, the storage type and whether it is a directory.
 */
using System;

namespace DorveTo.Core.Common.Domain.Storage
{
	[Serializable]
	public class PathStorageInfo
	{
		public string LocalPathFullName { get; set; }

		public string PathRelativeToStorageRootName { get; set; }

		public string StorageRootDirectoryFullName { get; set; }

		public ProjectStorageType ProjectStorageType { get; set; }

		public bool IsDirectory { get; set; }
	}
}
