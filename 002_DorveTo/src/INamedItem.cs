/// <summary>
/// An XML document type seen through IXmlNode: its name, system id, public id and internal subset.
/// </summary>
internal interface INamedItem : IXmlNode
{
    string Name { get; }

    /// <summary>
    /// The system id.
    /// </summary>
    string GetTitle();

    /// <summary>
    /// The public id.
    /// </summary>
    string GetDescription();

    /// <summary>
    /// The internal subset.
    /// </summary>
    string GetHint();
}
