/// <summary>
/// An item read from a file: the file, checked when the item was loaded.
/// </summary>
internal interface IInputStatus
{
    TextFlag GetValidatedFile();
}
