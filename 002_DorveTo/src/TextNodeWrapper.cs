/*
 * Adapts an XText node to the IXmlNode abstraction. Value reads and writes the node's text
 * directly, and the parent, when there is one, is wrapped again through XmlNodeBase.
 */
using System.Xml.Linq;

internal sealed class TextNodeWrapper : XmlElementSource
{
    public TextNodeWrapper(XText text)
        : base(text)
    {
    }

    private XText GetText()
    {
        return (XText)this.GetRawValue();
    }

    public override string Value
    {
        get => this.GetText().Value;
        set => this.GetText().Value = value;
    }

    public override IXmlNode GetParent()
    {
        // A detached text node has no parent, so null is returned instead of a wrapper.
        if (this.GetText().Parent == null)
            return null;
        return XmlNodeBase.WrapNode(this.GetText().Parent);
    }
}
