/// <summary>
/// Returns a FontStyle, an ITextStyle settings state and a document name string.
/// </summary>
internal interface ITextShape
{
    FontStyle GetFontStyle();
    ITextStyle GetSettingsState();
    string GetDocumentName();
}
