/// <summary>
/// The kind of entry that an AuthorityKey names; its callers name no value of it.
/// </summary>
internal enum AuthorityKeyKind
{
}
