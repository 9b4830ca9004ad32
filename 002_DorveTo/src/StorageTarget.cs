/// <summary>
/// Where a leased item is stored.
/// </summary>
internal enum StorageTarget
{
}
