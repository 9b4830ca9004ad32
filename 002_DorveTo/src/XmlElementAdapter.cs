/*
 * Wraps an XmlElement so callers can attach attributes, resolve a namespace prefix and test for
 * short-tag emptiness through the container interface.
 */
using System.Xml;

internal sealed class XmlElementAdapter : XmlNodeWrapper, IXmlContainer, IXmlNode
{
    private readonly XmlElement _element;

    public XmlElementAdapter(XmlElement element) :
        base(element)
    {
        this._element = element;
    }

    public void AddChild(IXmlNode attribute)
    {
        // Throws InvalidCastException unless the node is a wrapper around an XmlAttribute.
        XmlNodeWrapper wrapper = (XmlNodeWrapper)attribute;
        this._element.SetAttributeNode((XmlAttribute)wrapper.GetRawValue());
    }

    public string GetPrefix(string namespaceUri)
    {
        return this._element.GetPrefixOfNamespace(namespaceUri);
    }

    public bool HasNoContent()
    {
        return this._element.IsEmpty;
    }
}
