/*
 * Adapts an XAttribute to the XmlElementSource node API. Value reads and writes the attribute's
 * value directly, GetName returns its local name and GetInnerText returns its namespace name.
 */
#pragma warning disable
using System.Runtime.CompilerServices;
using System.Security;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Xml.Serialization;

internal sealed class XmlAttributeNode : XmlElementSource
{
    public XmlAttributeNode(global::System.Xml.Linq.XAttribute attribute)
        : base(attribute)
    {
    }

    private global::System.Xml.Linq.XAttribute GetAttribute()
    {
        return (global::System.Xml.Linq.XAttribute)this.GetRawValue();
    }

    public override string Value
    {
        get
        {
            return this.GetAttribute().Value;
        }

        set
        {
            this.GetAttribute().Value = value;
        }
    }

    [global::System.Runtime.CompilerServices.SpecialNameAttribute]
    public override string GetName()
    {
        string localName = this.GetAttribute().Name.LocalName;
        return localName;
    }

    [global::System.Runtime.CompilerServices.SpecialNameAttribute]
    public override string GetInnerText()
    {
        string namespaceName = this.GetAttribute().Name.NamespaceName;
        return namespaceName;
    }

    [global::System.Runtime.CompilerServices.SpecialNameAttribute]
    public override IXmlNode GetParent()
    {
        // An attribute not attached to an element has a null Parent, so null is returned instead
        // of a wrapped node.
        if (this.GetAttribute().Parent == null)
        {
            return null;
        }

        // Parent is read again here, and the owning XElement is wrapped through
        // XmlNodeBase.WrapNode.
        return XmlNodeBase.WrapNode(this.GetAttribute().Parent);
    }
}
#pragma warning restore
