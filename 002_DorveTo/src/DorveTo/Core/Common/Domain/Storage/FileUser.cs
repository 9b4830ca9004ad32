/*
 * Pairs a storage user with the access permission they hold on a file; both are fixed at
 * construction.
 */
namespace DorveTo.Core.Common.Domain.Storage
{
	class FileUser
	{
		private readonly StorageUser _user;
		private readonly AccessPermission _permission;

		public FileUser(StorageUser user, AccessPermission permission)
		{
			_user = user;
			_permission = permission;
		}

		public StorageUser User => _user;
		public AccessPermission Permission => _permission;
	}
}
