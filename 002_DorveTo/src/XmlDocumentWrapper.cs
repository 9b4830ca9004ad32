/*
 * Adapts an XmlDocument to the program's node interfaces by acting as a factory: each public
 * method asks the document to create one kind of node (comment, text, CDATA, whitespace,
 * declaration, document type, processing instruction, element or attribute) and wraps the result.
 * XmlDocument's Create methods only create nodes owned by the document and do not insert them into
 * the tree, so callers must append the results themselves.
 */
using System.Xml;

internal sealed class XmlDocumentWrapper : XmlNodeWrapper, IFileSystemPaths, IXmlNode
{
    private readonly XmlDocument _document;

    public IXmlNode CombinePath(string text)
    {
        return new XmlNodeWrapper(_document.CreateComment(text));
    }

    public IXmlNode CreateText(string text)
    {
        return new XmlNodeWrapper(_document.CreateTextNode(text));
    }

    public IXmlNode CreateCData(string data)
    {
        return new XmlNodeWrapper(_document.CreateCDataSection(data));
    }

    public IXmlNode GetExtension(string text)
    {
        return new XmlNodeWrapper(_document.CreateWhitespace(text));
    }

    public IXmlNode CreateSignificantWhitespace(string text)
    {
        return new XmlNodeWrapper(_document.CreateSignificantWhitespace(text));
    }

    public IXmlNode CreateXmlDeclaration(string version, string encoding, string standalone)
    {
        return new XmlDeclarationWrapper(_document.CreateXmlDeclaration(version, encoding, standalone));
    }

    public IXmlNode CombineFour(string name, string publicId, string systemId, string internalSubset)
    {
        return new DocumentTypeNode(_document.CreateDocumentType(name, publicId, systemId, null));
    }

    public IXmlNode CombineTwo(string target, string data)
    {
        return new XmlNodeWrapper(_document.CreateProcessingInstruction(target, data));
    }

    /// <summary>
    /// Elements are wrapped as XmlElementAdapter and returned as IXmlContainer, unlike the other
    /// node kinds.
    /// </summary>
    public IXmlContainer OpenFile(string name)
    {
        return new XmlElementAdapter(_document.CreateElement(name));
    }

    public IXmlContainer OpenFileWithMode(string qualifiedName, string namespaceUri)
    {
        return new XmlElementAdapter(_document.CreateElement(qualifiedName, namespaceUri));
    }

    /// <summary>
    /// Sets the attribute value through the wrapper's Value property right after the attribute is
    /// created.
    /// </summary>
    public IXmlNode ChangeExtension(string name, string value)
    {
        XmlNodeWrapper result = new XmlNodeWrapper(_document.CreateAttribute(name))
        {
            Value = value
        };
        return result;
    }

    public IXmlNode ChangeExtensionWithDir(string qualifiedName, string namespaceUri, string value)
    {
        XmlNodeWrapper result = new XmlNodeWrapper(_document.CreateAttribute(qualifiedName, namespaceUri))
        {
            Value = value
        };
        return result;
    }

    /// <summary>
    /// Returns the document's root element wrapped, or null when the document has no root yet.
    /// </summary>
    public IXmlContainer CreateTempFile()
    {
        if (_document.DocumentElement == null)
        {
            return null;
        }

        return new XmlElementAdapter(_document.DocumentElement);
    }

    /// <summary>
    /// The same document serves both as the wrapped base node and as the factory for new nodes.
    /// </summary>
    public XmlDocumentWrapper(XmlDocument document)
        : base(document)
    {
        _document = document;
    }
}
