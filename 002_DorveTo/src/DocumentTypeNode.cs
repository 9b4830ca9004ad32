/*
 * Wraps an XmlDocumentType so a DOCTYPE declaration can be shown as a named item. Name, title,
 * description and hint pass straight through to the wrapped node's name, system identifier, public
 * identifier and internal subset.
 */
using System.Xml;

internal sealed class DocumentTypeNode : XmlNodeWrapper, INamedItem, IXmlNode
{
    private readonly XmlDocumentType _documentType;

    public DocumentTypeNode( XmlDocumentType documentType ) : base( documentType )
    {
        _documentType = documentType;
    }

    public string Name
    {
        get { return _documentType.Name; }
    }

    public string GetTitle()
    {
        return _documentType.SystemId;
    }

    public string GetDescription()
    {
        return _documentType.PublicId;
    }

    public string GetHint()
    {
        return _documentType.InternalSubset;
    }

    /// <summary>
    /// Returns a string resolved from a fixed key that does not depend on the wrapped node; the
    /// declared DOCTYPE name comes from Name instead.
    /// </summary>
    public override string GetName()
    {
        return StringResolver.ResolveString( -1973365632 );
    }
}
