/// <summary>
/// Hashes a key's text; a labelled key keeps the hash of its primary key.
/// </summary>
internal interface IHashProvider2
{
    string ComputeHash(string value);
}
