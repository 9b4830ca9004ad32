/// <summary>
/// A string setting with a setter and a matching getter.
/// </summary>
internal interface ITextSetting
{
    void SetValue(string value);
    string GetValue();
}
