/// <summary>
/// An XML declaration seen through IXmlNode: its version, encoding and standalone values.
/// </summary>
internal interface INamedResource : IXmlNode
{
    /// <summary>
    /// The version.
    /// </summary>
    string GetName2();

    /// <summary>
    /// The encoding.
    /// </summary>
    string GetPath();

    /// <summary>
    /// Sets the encoding.
    /// </summary>
    void SetName(string value);

    /// <summary>
    /// The standalone value.
    /// </summary>
    string GetDescription();

    void SetDescription(string value);
}
