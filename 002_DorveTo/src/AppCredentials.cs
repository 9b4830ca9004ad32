/// <summary>
/// Holds one text value of a settings or credentials record; an application's credentials also
/// hold its secret.
/// </summary>
internal struct AppCredentials
{
    private string _text;

    private System.Security.SecureString _secret;

    public AppCredentials(string text, System.Security.SecureString secret)
    {
        _text = text;
        _secret = secret;
    }

    public string GetText() => _text;

    public void SetText(string value) => _text = value;
}
