/*
 * Immutable identity of a user in a storage service: email address, user name and the storage
 * type, all set once in the constructor.
 */
namespace DorveTo.Core.Common.Domain.Storage
{
	class StorageUser
	{
		private readonly string _emailAddress;
		private readonly string _userName;
		private readonly StorageType _storage;

		public StorageUser(string emailAddress, string userName, StorageType storage)
		{
			_emailAddress = emailAddress;
			_userName = userName;
			_storage = storage;
		}

		public string EmailAddress => _emailAddress;
		public string UserName => _userName;
		public StorageType Storage => _storage;
	}
}
