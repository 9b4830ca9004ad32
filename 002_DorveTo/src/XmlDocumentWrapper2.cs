/*
 * Wraps an XDocument as an XML node and creates other wrapped LINQ to XML nodes: comments, text,
 * CDATA, declarations, document types, processing instructions, elements and attributes. XDocument
 * keeps its declaration as a property rather than a child, so listing children shows it as the
 * first child. Appending a declaration stores it back into that property. Each factory method
 * returns a new detached node, and the caller must append it.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;

internal sealed class XmlDocumentWrapper2 : XmlNodeBase, IFileSystemPaths, IXmlNode
{
    public XmlDocumentWrapper2(XDocument document)
        : base(document)
    {
    }

    /// <summary>
    /// The cast relies on the constructor having passed an XDocument to the base.
    /// </summary>
    private XDocument GetDocument()
    {
        return (XDocument) GetRawValue();
    }

    public override List<IXmlNode> GetChildren()
    {
        var contents = base.GetChildren();

        // With no declaration, the base children are returned unchanged.
        if (GetDocument().Declaration == null) return contents;

        // The declaration is inserted only when it is not already first, so a list that already
        // reports one gets no duplicate.
        if (contents.Count == 0 || contents[0].GetNodeType() != XmlNodeType.XmlDeclaration)
            contents.Insert(0, new DeclarationNode(GetDocument().Declaration));

        return contents;
    }

    protected override bool NeedsDeclaration()
    {
        // A declaration is needed when the base requires one or when the document carries one.
        if (base.NeedsDeclaration()) return true;

        return GetDocument().Declaration != null;
    }

    /// <summary>
    /// Despite the name, this wraps a new comment node that holds the given text.
    /// </summary>
    public IXmlNode CombinePath(string data)
    {
        return new XmlElementSource(new XComment(data));
    }

    public IXmlNode CreateText(string data)
    {
        return new XmlElementSource(new XText(data));
    }

    public IXmlNode CreateCData(string data)
    {
        return new XmlElementSource(new XCData(data));
    }

    /// <summary>
    /// Produces a plain text node, the same as CreateText.
    /// </summary>
    public IXmlNode GetExtension(string data)
    {
        return new XmlElementSource(new XText(data));
    }

    /// <summary>
    /// Whitespace becomes an ordinary XText node rather than a separate whitespace type.
    /// </summary>
    public IXmlNode CreateSignificantWhitespace(string text)
    {
        return new XmlElementSource(new XText(text));
    }

    public IXmlNode CreateXmlDeclaration(string version, string encoding, string standalone)
    {
        return new DeclarationNode(new XDeclaration(version, encoding, standalone));
    }

    public IXmlNode CombineFour(string name, string publicId, string systemId,
        string internalSubset)
    {
        return new DocumentTypeNode2(new XDocumentType(name, publicId, systemId, internalSubset));
    }

    public IXmlNode CombineTwo(string name, string text)
    {
        return new ProcessingInstructionNode(new XProcessingInstruction(name, text));
    }

    public IXmlContainer OpenFile(string name)
    {
        return new XmlElementWrapper(new XElement(name));
    }

    public IXmlContainer OpenFileWithMode(string prefix, string localName)
    {
        // The local name is taken from the qualified name (the first argument); the second is the
        // namespace.
        return new XmlElementWrapper(new XElement(XName.Get(RegexOptionParser.GetLocalName(prefix), localName)));
    }

    public IXmlNode ChangeExtension(string name, string value)
    {
        return new XmlAttributeNode(new XAttribute(name, value));
    }

    /// <summary>
    /// The name is resolved as in OpenFileWithMode, with the local part from the first argument and
    /// the namespace from the second.
    /// </summary>
    public IXmlNode ChangeExtensionWithDir(string prefix, string localName, string value)
    {
        return new XmlAttributeNode(new XAttribute(XName.Get(RegexOptionParser.GetLocalName(prefix), localName), value));
    }

    /// <summary>
    /// Returns a wrapper over the existing root element, or null while the document has no root.
    /// </summary>
    public IXmlContainer CreateTempFile()
    {
        if (GetDocument().Root != null)
            return new XmlElementWrapper(GetDocument().Root);
        return null;
    }

    public override IXmlNode AppendChild(IXmlNode newChild)
    {
        // A declaration is assigned to the document's Declaration property instead of being added
        // as a child. This replaces any earlier one, and the same node is returned.
        if (newChild is DeclarationNode declaration)
        {
            GetDocument().Declaration = declaration.GetDeclaration();
            return declaration;
        }

        return base.AppendChild(newChild);
    }
}
