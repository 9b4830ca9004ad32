namespace DorveTo.Core.Common.Domain.Storage
{
	/// <summary>
	/// The two Dropbox accounts that can be connected side by side: a team account and a
	/// personal one.
	/// </summary>
	enum DropboxAccountType
	{
		Team,
		Personal
	}
}
