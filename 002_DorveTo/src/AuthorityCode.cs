/// <summary>
/// The key a sign-in cache record is found under: its key, latitude, remote id and title.
/// </summary>
internal sealed class AuthorityCode
{
    private readonly string _key;
    private readonly string _latitude;
    private readonly string _remoteId;
    private readonly string _title;

    public AuthorityCode(string key, string latitude, string remoteId, string title)
    {
        _key = key;
        _latitude = latitude;
        _remoteId = remoteId;
        _title = title;
    }
}
