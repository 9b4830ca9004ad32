/*
 * An immutable record of one Dropbox account connection: its refresh token, account email, account
 * type and name, local root directory, home directory name and whether a paired account exists.
 * Only the error can change after construction, through the Error setter, so a connection can be
 * marked as failed or cleared without rebuilding it.
 */
namespace DorveTo.Core.Common.Domain.Storage
{
	class DropboxConnection
	{
		private readonly DropboxAccountType _accountType;
		private readonly string _accountName;

		private readonly string _refreshToken;
		private readonly string _connectedAccountEmail;
		private DropboxConnectionError? _error;

		private readonly string _dropboxRootDirectoryFullName;
		private readonly string _dropboxHomeDirectoryRelativeToRootName;

		private readonly bool _hasPairedAccount;

		public DropboxConnection(string refreshToken, string connectedAccountEmail, DropboxAccountType accountType, string accountName, string dropboxRootDirectoryFullName,
			string dropboxHomeDirectoryRelativeToRootName, DropboxConnectionError? error, bool hasPairedAccount)
		{
			_refreshToken = refreshToken;
			_connectedAccountEmail = connectedAccountEmail;
			_accountType = accountType;
			_accountName = accountName;
			// Assigns through the property rather than the field, which reaches the same _error; a
			// null error means the connection carries none.
			Error = error;
			_dropboxRootDirectoryFullName = dropboxRootDirectoryFullName;
			_dropboxHomeDirectoryRelativeToRootName = dropboxHomeDirectoryRelativeToRootName;
			_hasPairedAccount = hasPairedAccount;
		}

		public DropboxAccountType AccountType => _accountType;

		public string AccountName => _accountName;

		public string RefreshToken => _refreshToken;

		public string ConnectedAccountEmail => _connectedAccountEmail;

		public DropboxConnectionError? Error { get => _error; set => _error = value; }

		public string DropboxRootDirectoryFullName => _dropboxRootDirectoryFullName;

		public string DropboxHomeDirectoryRelativeToRootName => _dropboxHomeDirectoryRelativeToRootName;

		public bool HasPairedAccount => _hasPairedAccount;
	}
}
