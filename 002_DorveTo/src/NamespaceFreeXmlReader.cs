/*
 * An XML text reader over a stream that reports every node's namespace URI as empty.
 */
using System.IO;
using System.Xml;

internal sealed class NamespaceFreeXmlReader : XmlTextReader
{
    public NamespaceFreeXmlReader(Stream input) : base(input)
    {
    }

    public override string NamespaceURI
    {
        get { return string.Empty; }
    }
}
