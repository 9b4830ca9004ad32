using System.Xml;

internal sealed class NamespaceFreeXmlReader : XmlTextReader
{
    public override string NamespaceURI
    {
        get { return string.Empty; }
    }
}
