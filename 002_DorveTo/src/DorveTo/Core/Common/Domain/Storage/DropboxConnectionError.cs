namespace DorveTo.Core.Common.Domain.Storage
{
	/// <summary>
	/// Why a Dropbox connection can't be used: the sync app is missing or being installed, no
	/// account is signed in to it, or the connected account is not the one the sync app uses.
	/// </summary>
	enum DropboxConnectionError
	{
		SyncAppNotInstalled,
		InstallingSyncApp,
		NoAccountSignedInToSyncApp,
		AccountNotSignedInToDropboxApp
	}
}
