/// <summary>
/// An item backed by a file of its own.
/// </summary>
internal interface IInputStatus
{
    string GetName();

    /// <summary>
    /// The full path of the item's file.
    /// </summary>
    string GetValidatedFileText();
}
