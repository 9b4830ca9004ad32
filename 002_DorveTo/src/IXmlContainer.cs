/// <summary>
/// An XML element seen through IXmlNode: it takes attributes, resolves prefixes and may be empty.
/// </summary>
internal interface IXmlContainer : IXmlNode
{
    /// <summary>
    /// Sets the attribute on the element, replacing one of the same name.
    /// </summary>
    void AddChild(IXmlNode attribute);

    string GetPrefix(string namespaceUri);

    bool HasNoContent();
}
