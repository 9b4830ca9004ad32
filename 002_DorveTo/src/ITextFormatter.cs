/// <summary>
/// The layer names: resets them for a new project and gives the name of a layer handle.
/// </summary>
internal interface ITextFormatter
{
    void ResetFormat();

    string GetNameAt(int layerHandle);
}
