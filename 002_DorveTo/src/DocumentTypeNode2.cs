using System.Xml.Linq;

/// <summary>
/// Exposes an XDocumentType as DocumentTypeNode does an XmlDocumentType: SystemId as the title,
/// PublicId as the description and InternalSubset as the hint.
/// </summary>
internal sealed class DocumentTypeNode2 : XmlElementSource, INamedItem
{
    private readonly XDocumentType _documentType;

    public DocumentTypeNode2(XDocumentType documentType)
        : base(documentType)
    {
        _documentType = documentType;
    }

    public string Name => _documentType.Name;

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

    public override string GetName()
    {
        return StringResolver.ResolveString(-1973365632);
    }
}
