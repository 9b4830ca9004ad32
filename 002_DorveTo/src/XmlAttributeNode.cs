#pragma warning disable
using System.Runtime.CompilerServices;
using System.Security;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Xml.Serialization;

internal sealed class XmlAttributeNode : XmlElementSource
{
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
    public override string LocalName()
    {
        string localName = this.GetAttribute().Name.LocalName;
        return localName;
    }

    [global::System.Runtime.CompilerServices.SpecialNameAttribute]
    public override string NamespaceName()
    {
        string namespaceName = this.GetAttribute().Name.NamespaceName;
        return namespaceName;
    }

    [global::System.Runtime.CompilerServices.SpecialNameAttribute]
    public override IXmlNode Parent()
    {
        if (this.GetAttribute().Parent == null)
        {
            return null;
        }

        return XmlNodeBase.FromElement(this.GetAttribute().Parent);
    }
}
#pragma warning restore
