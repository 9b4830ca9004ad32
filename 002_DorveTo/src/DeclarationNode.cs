using System.Xml;
using System.Xml.Linq;

/// <summary>
/// Wraps the XDeclaration of a LINQ to XML document, which is no node of the tree.
/// </summary>
internal sealed class DeclarationNode : XmlElementSource, INamedResource
{
    private readonly XDeclaration _declaration;

    public DeclarationNode(XDeclaration declaration)
        : base(null)
    {
        _declaration = declaration;
    }

    public XDeclaration GetDeclaration()
    {
        return _declaration;
    }

    public override XmlNodeType GetNodeType()
    {
        return XmlNodeType.XmlDeclaration;
    }

    public override string GetName()
    {
        return "xml";
    }

    public string GetName2()
    {
        return _declaration.Version;
    }

    public string GetPath()
    {
        return _declaration.Encoding;
    }

    public void SetName(string value)
    {
        _declaration.Encoding = value;
    }

    public string GetDescription()
    {
        return _declaration.Standalone;
    }

    public void SetDescription(string value)
    {
        _declaration.Standalone = value;
    }
}
