/// <summary>
/// The kind of entry that an AuthorityKey names.
/// </summary>
internal enum AuthorityKeyKind
{
}
