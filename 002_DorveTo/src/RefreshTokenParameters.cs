/// <summary>
/// The parameters of a token request made with a refresh token: the token, and whether a refresh is
/// forced.
/// </summary>
internal sealed class RefreshTokenParameters
{
    private string refreshToken;
    private bool forceRefresh;

    public string GetRefreshToken()
    {
        return refreshToken;
    }

    public void SetRefreshToken(string value)
    {
        refreshToken = value;
    }

    public bool GetForceRefresh()
    {
        return forceRefresh;
    }

    public void SetForceRefresh(bool value)
    {
        forceRefresh = value;
    }
}
