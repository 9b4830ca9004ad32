/// <summary>
/// Holds one text value of a settings or credentials record.
/// </summary>
internal struct AppCredentials
{
    private string _text;

    public string GetText() => _text;

    public void SetText(string value) => _text = value;
}
