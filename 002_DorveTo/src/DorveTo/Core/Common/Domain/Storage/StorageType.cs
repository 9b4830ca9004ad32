namespace DorveTo.Core.Common.Domain.Storage
{
	/// <summary>
	/// The cloud storages that a project can be kept in.
	/// </summary>
	enum StorageType
	{
		Dropbox
	}
}
