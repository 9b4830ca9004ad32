/*
 * Maps the name, path and description accessors onto an XML declaration's version, encoding and
 * standalone values.
 */
using System.Xml;

internal sealed class XmlDeclarationWrapper : XmlNodeWrapper, INamedResource, IXmlNode
{
    private readonly XmlDeclaration Me;

    public XmlDeclarationWrapper(XmlDeclaration declaration) : base(declaration)
    {
        Me = declaration;
    }

    public string GetName2()
    {
        return Me.Version;
    }

    public string GetPath()
    {
        return Me.Encoding;
    }

    /// <summary>
    /// The value is written to the encoding, which GetPath reads back, not to the version that
    /// GetName2 returns.
    /// </summary>
    public void SetName(string value)
    {
        Me.Encoding = value;
    }

    public string GetDescription()
    {
        return Me.Standalone;
    }

    public void SetDescription(string value)
    {
        Me.Standalone = value;
    }
}
