/// <summary>
/// What the check of one fetched URI says; IUriFetcher's callers name no value of it.
/// </summary>
internal enum UriResult
{
}
