/// <summary>
/// Single-operation contract returning a string from GetDisplayText.
/// </summary>
internal interface ILogoPathSource
{
    string GetDisplayText();
}
