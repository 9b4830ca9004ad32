/// <summary>
/// An item described by its file: the file's full name, and whether the file was found valid.
/// </summary>
internal interface IDescribable
{
    string GetValidatedFileText();
    bool GetValidatedFileFlag();
}
