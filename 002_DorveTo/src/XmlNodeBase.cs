using System.Collections.Generic;
using System.Xml.Linq;

/// <summary>
/// Wraps an XContainer so that its tree can be walked through IXmlNode; the child list is built on
/// first use and dropped when a child is appended.
/// </summary>
internal class XmlNodeBase : XmlElementSource
{
    private List<IXmlNode> _children;

    public XmlNodeBase(XContainer container)
        : base(container)
    {
    }

    private XContainer GetContainer()
    {
        return (XContainer)GetRawValue();
    }

    public override List<IXmlNode> GetChildren()
    {
        if (_children == null)
        {
            if (!NeedsDeclaration())
            {
                _children = EmptyNodeLists.Empty;
            }
            else
            {
                _children = new List<IXmlNode>();
                foreach (XNode node in GetContainer().Nodes())
                {
                    _children.Add(WrapNode(node));
                }
            }
        }
        return _children;
    }

    /// <summary>
    /// Whether the node has children to list; a document also counts its declaration.
    /// </summary>
    protected virtual bool NeedsDeclaration()
    {
        return GetContainer().FirstNode != null;
    }

    public override IXmlNode GetParent()
    {
        return GetContainer().Parent == null ? null : WrapNode(GetContainer().Parent);
    }

    public override IXmlNode AppendChild(IXmlNode child)
    {
        GetContainer().Add(child.GetRawValue());
        _children = null;
        return child;
    }

    /// <summary>
    /// Wraps a LINQ to XML object in the wrapper of its kind.
    /// </summary>
    internal static IXmlNode WrapNode(XObject node)
    {
        switch (node)
        {
            case XDocument document:
                return new XmlDocumentWrapper2(document);
            case XElement element:
                return new XmlElementWrapper(element);
            case XContainer container:
                return new XmlNodeBase(container);
            case XProcessingInstruction instruction:
                return new ProcessingInstructionNode(instruction);
            case XText text:
                return new TextNodeWrapper(text);
            case XAttribute attribute:
                return new XmlAttributeNode(attribute);
            case XDocumentType documentType:
                return new DocumentTypeNode2(documentType);
            default:
                return new XmlElementSource(node);
        }
    }
}
